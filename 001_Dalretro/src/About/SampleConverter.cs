using System;
using System.Runtime.InteropServices;

namespace About
{
    #region Casting


    /// <summary>
    /// All three array fields share offset 0, so they refer to one array object seen as different
    /// element types.
    /// </summary>
    [StructLayout(LayoutKind.Explicit, Pack = 2)]
    internal class SampleConverter
    {
        // WARNING: Convention
        // only to use when one byte of Destination array is equal to 1 byte of the Source array 

        [FieldOffset(0)]
        byte[] SourceArray;//the source byte array

        [FieldOffset(0)]
        short[] DestinationArray;//the target short array

        [FieldOffset(0)]
        Int32[] Int32SourceArray;//the target int array


        /// <summary>
        /// Copies the bytes in pairs into new shorts in machine byte order. The input length must
        /// be even, or the copy is longer than the result and throws.
        /// </summary>
        public static short[] ToShorts(byte[] SourceArray)
        {
            // initialize the short array
            // with the required size (here byte count/2)
            short[] resultArray = new short[SourceArray.Length / 2];

            // copy the elements of the byte-Array
            // into the target short-Array using the BlockCopy()
            System.Buffer.BlockCopy(SourceArray, 0, resultArray, 0, SourceArray.Length);

            // return the target array with the given byte[]'s content
            return resultArray;
        }

        /// <summary>
        /// Returns the samples of the array held as the source. A short[] view of the byte array
        /// itself would keep the byte count as its length, so they are copied as ToShorts does.
        /// </summary>
        public static short[] WrapShorts(byte[] SourceArray)
        {

            SampleConverter _CastingHelper = new SampleConverter();

            _CastingHelper.SourceArray = SourceArray;

            return ToShorts(_CastingHelper.SourceArray);
            
        }

    }


    #endregion
}
