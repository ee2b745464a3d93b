using System;
using System.Runtime.InteropServices;
using About;

namespace Dalretro.Audio
{
    #region ACMConvert - encapsulates an acmStreamOpen handle and operations on it

    /// <summary>
    /// Represents a class that converts a sample data in a source format into a target format.
    /// </summary>
    [CLSCompliant (true)]
    public class AcmConverter {

        private IntPtr intPtrsrcHandle = IntPtr.Zero;
        private NativeDefinitions.ExtendedInfo srcHeader = new NativeDefinitions.ExtendedInfo ();
        private int dstDestSize = -1;

        /// <summary>
        /// Creates a new instance of the <c>AcmConverter</c> class with the specified source format and destination format.
        /// </summary>
        /// <param name="oldFormat">The format to be converted</param>
        /// <param name="newFormat">The format where to convert to</param>
        /// <param name="fastConversion">Whether the convertion is fast or not.</param>
		/// <exception cref="AudioException">Source format is not supported.</exception>
		public AcmConverter (IntPtr oldFormat, IntPtr newFormat, bool fastConversion)
        {
            int flags = fastConversion ? 0 : 4;
            IntPtr preferredPCMFormatForDriver = IntPtr.Zero;
            int error = NativeDefinitions.AcmStreamOpen (ref intPtrsrcHandle, 0, oldFormat, newFormat, preferredPCMFormatForDriver, null, IntPtr.Zero, flags);
            if (error == 512) 
            {
                AudioCompressionManager.GetConversion ();
                NativeConstants.CheckResult (NativeDefinitions.AcmStreamOpen (ref intPtrsrcHandle, 0, oldFormat, newFormat, preferredPCMFormatForDriver, null, IntPtr.Zero, flags)
                    , Strings.StringTable.Text7 ()
                );		
            } 
            else 
            {
                NativeConstants.CheckResult (error, Strings.StringTable.Text7 ());		
            }
        }
        private void CreateBuffer (int srcBufferSize) 
        {
            int dstBufferSize = 0;			
            NativeDefinitions.AcmStreamSize (intPtrsrcHandle,srcBufferSize, ref dstBufferSize,0);
            IntPtr srcBuffer = Marshal.AllocHGlobal (srcBufferSize);
            BreakupAcmStreamHeader ();
            this.FillAcmStreamHeader (srcBufferSize, dstBufferSize, srcBuffer);
        }

        private void BreakupAcmStreamHeader () 
        {
            if (srcHeader.End != IntPtr.Zero) 
            {
                try 
                {
                    NativeConstants.CheckResult (NativeDefinitions.AcmStreamUnprepareHeader (intPtrsrcHandle, ref srcHeader, 0), Strings.StringTable.Text8 ());
                } 
                catch 
                {}
                Marshal.FreeHGlobal (srcHeader.Tail);
                srcHeader.Tail = IntPtr.Zero;
                Marshal.FreeHGlobal (srcHeader.End);
                srcHeader.End = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Converts the sample data in a source format into a target format (stream by stream).
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns>Returns the converted data.</returns>
        public byte[] Convert (byte[] data) 
        {
            AccessFlags dir = AccessFlags.None;
            return Convert (data, dir);
        }
        private byte[] Convert (byte[] data, AccessFlags dir) 
        {
            if (data.Length > dstDestSize) 
            {
                dstDestSize = (data.Length < NativeConstants.MinBufferSize) ? NativeConstants.MinBufferSize : data.Length; 
                CreateBuffer (dstDestSize);
            }
            try {
                Marshal.Copy (data, 0, srcHeader.Tail, data.Length);
                srcHeader.Width = data.Length;
                NativeConstants.CheckResult(NativeDefinitions.AcmStreamConvert (intPtrsrcHandle, ref srcHeader, (int)dir), Strings.StringTable.Text9 ());
                if ((srcHeader.Version & 65536) != 65536) 
                {
                    throw new AudioException (Strings.StringTable.Text10 ());
                }
                byte[] buffer = new byte[srcHeader.Stride];
                Marshal.Copy (srcHeader.End, buffer, 0, srcHeader.Stride);				
                return buffer;
            } 
            finally 
            {
            }
        }
        private void FillAcmStreamHeader (int srcBufferSize, int dstBufferSize, IntPtr newSourceBuffer) 
        {
            BreakupAcmStreamHeader ();
            srcHeader = new NativeDefinitions.ExtendedInfo ();
            srcHeader.Kind = NativeConstants.StreamHeaderSize;
            srcHeader.Tail = newSourceBuffer;
            srcHeader.Width = srcBufferSize;		/* the source buffer size here	*/ 
            IntPtr newBufferToGetContent = Marshal.AllocHGlobal (dstBufferSize);
            srcHeader.End = newBufferToGetContent;
            srcHeader.Depth = dstBufferSize;			/* and the output buffer size there.	*/							
            NativeConstants.CheckResult(NativeDefinitions.AcmStreamPrepareHeader (intPtrsrcHandle, ref srcHeader, 0), Strings.StringTable.Text11 ());
        }
        /// <summary>
        /// Closes the resources currently held.
        /// </summary>
        public void Close () 
        {
            BreakupAcmStreamHeader ();
            NativeDefinitions.AcmStreamClose (intPtrsrcHandle,0);
        }	
    }
    #endregion // ACM Converter
}
