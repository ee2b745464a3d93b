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

        /// <summary>
        /// The stream handle comes from AcmStreamOpen in the constructor and is only closed in
        /// Close.
        /// </summary>
        private IntPtr streamHandle = IntPtr.Zero;
        private NativeDefinitions.AcmStreamHeader streamHeader = new NativeDefinitions.AcmStreamHeader ();
        /// <summary>
        /// Starts at -1 so the first Convert call always allocates buffers, even when the data is
        /// empty.
        /// </summary>
        private int sourceBufferSize = -1;

        /// <summary>
        /// Creates a new instance of the <c>AcmConverter</c> class with the specified source format and destination format.
        /// </summary>
        /// <param name="oldFormat">The format to be converted</param>
        /// <param name="newFormat">The format where to convert to</param>
        /// <param name="fastConversion">Whether the convertion is fast or not.</param>
		/// <exception cref="AudioException">Source format is not supported.</exception>
		public AcmConverter (IntPtr oldFormat, IntPtr newFormat, bool fastConversion)
        {
            // Passes 0 when fastConversion is true and 4 when it is false.
            int flags = fastConversion ? 0 : 4;
            int error = NativeDefinitions.AcmStreamOpen (ref streamHandle, 0, oldFormat, newFormat, IntPtr.Zero, null, IntPtr.Zero, flags);
            // When the open returns 512, GetConversion is called and the open is tried exactly
            // once more. If the retry fails, CheckResult throws.
            if (error == 512) 
            {
                AudioCompressionManager.GetConversion ();
                NativeConstants.CheckResult (NativeDefinitions.AcmStreamOpen (ref streamHandle, 0, oldFormat, newFormat, IntPtr.Zero, null, IntPtr.Zero, flags)
                    , Strings.StringTable.Text7 ()
                );		
            } 
            else 
            {
                NativeConstants.CheckResult (error, Strings.StringTable.Text7 ());		
            }
        }
        /// <summary>
        /// The destination size is asked for the given source size before any memory is allocated.
        /// The new source buffer then belongs to the stream header.
        /// </summary>
        private void CreateBuffer (int srcBufferSize) 
        {
            int dstBufferSize = 0;			
            NativeDefinitions.AcmStreamSize (streamHandle,srcBufferSize, ref dstBufferSize,0);
            IntPtr srcBuffer = Marshal.AllocHGlobal (srcBufferSize);
            BreakupAcmStreamHeader ();
            this.FillAcmStreamHeader (srcBufferSize, dstBufferSize, srcBuffer);
        }

        private void BreakupAcmStreamHeader () 
        {
            // Destination decides whether a prepared header exists. Both pointers are zeroed after
            // freeing, so calling this again does nothing.
            if (streamHeader.Destination != IntPtr.Zero) 
            {
                // Errors from unpreparing are swallowed so the unmanaged buffers are freed anyway.
                try 
                {
                    NativeConstants.CheckResult (NativeDefinitions.AcmStreamUnprepareHeader (streamHandle, ref streamHeader, 0), Strings.StringTable.Text8 ());
                } 
                catch 
                {}
                Marshal.FreeHGlobal (streamHeader.Source);
                streamHeader.Source = IntPtr.Zero;
                Marshal.FreeHGlobal (streamHeader.Destination);
                streamHeader.Destination = IntPtr.Zero;
            }
        }
        /// <summary>
        /// Converts the sample data in a source format into a target format (stream by stream).
        /// </summary>
        /// <param name="data">The data to be converted.</param>
        /// <returns>Returns the converted data.</returns>
        public byte[] Convert (byte[] data) 
        {
            return Convert (data, AcmConvert.None);
        }
        /// <summary>
        /// Buffers only grow, to whichever is larger of the data length and MinBufferSize. Smaller
        /// inputs reuse the existing buffers, and SourceLength is set to the real data length on
        /// every call.
        /// </summary>
        private byte[] Convert (byte[] data, AcmConvert flags) 
        {
            if (data.Length > sourceBufferSize) 
            {
                sourceBufferSize = (data.Length < NativeConstants.MinBufferSize) ? NativeConstants.MinBufferSize : data.Length; 
                CreateBuffer (sourceBufferSize);
            }
            Marshal.Copy (data, 0, streamHeader.Source, data.Length);
            streamHeader.SourceLength = data.Length;
            NativeConstants.CheckResult(NativeDefinitions.AcmStreamConvert (streamHandle, ref streamHeader, (int)flags), Strings.StringTable.Text9 ());
            // The conversion is only accepted if this status bit is set. Otherwise an
            // AudioException is thrown and nothing is returned.
            if ((streamHeader.Status & 65536) != 65536) 
            {
                throw new AudioException (Strings.StringTable.Text10 ());
            }
            // Only DestinationLengthUsed bytes are copied out, not the whole destination buffer.
            byte[] buffer = new byte[streamHeader.DestinationLengthUsed];
            Marshal.Copy (streamHeader.Destination, buffer, 0, streamHeader.DestinationLengthUsed);				
            return buffer;
        }
        /// <summary>
        /// Any previously prepared header and its buffers are released before the new header
        /// replaces them, so the old unmanaged memory is not left behind.
        /// </summary>
        private void FillAcmStreamHeader (int srcBufferSize, int dstBufferSize, IntPtr newSourceBuffer) 
        {
            BreakupAcmStreamHeader ();
            streamHeader = new NativeDefinitions.AcmStreamHeader ();
            streamHeader.Size = NativeConstants.StreamHeaderSize;
            streamHeader.Source = newSourceBuffer;
            streamHeader.SourceLength = srcBufferSize;		/* the source buffer size here	*/ 
            IntPtr newBufferToGetContent = Marshal.AllocHGlobal (dstBufferSize);
            streamHeader.Destination = newBufferToGetContent;
            streamHeader.DestinationLength = dstBufferSize;			/* and the output buffer size there.	*/							
            NativeConstants.CheckResult(NativeDefinitions.AcmStreamPrepareHeader (streamHandle, ref streamHeader, 0), Strings.StringTable.Text11 ());
        }
        /// <summary>
        /// Closes the resources currently held.
        /// </summary>
        public void Close () 
        {
            // The header has to be unprepared and its buffers freed before the stream handle is
            // closed.
            BreakupAcmStreamHeader ();
            NativeDefinitions.AcmStreamClose (streamHandle,0);
        }	
    }
    #endregion // ACM Converter
}
