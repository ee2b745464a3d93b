using System;
using System.Runtime.InteropServices;
using About;
using Strings;

namespace Dalretro.Audio
{
    /// <summary>
    /// Provides with a buffer that manipulates an unmanaged memory.
    /// </summary>
    public class MediaBuffer : NativeDefinitions.IMediaBuffer, IDisposable
    {

        /// <summary>
        /// Unmanaged memory owned by this object. It is zero once freed.
        /// </summary>
        private IntPtr buffer;

        /// <summary>
        /// Count of valid bytes. Both setters keep it from going above maxLength.
        /// </summary>
        private int length;

        private int maxLength;

        /// <summary>
        /// Creates a new instance of the MediaBuffer with a specified allocated unmanaged memory buffer.
        /// </summary>
        public MediaBuffer(int maxLength)
        {
            buffer = System.Runtime.InteropServices.Marshal.AllocCoTaskMem(maxLength);
            this.maxLength = maxLength;
        }

        /// <summary>
        /// Frees an unmanaged memory.
        /// </summary>
        public void Dispose()
        {
            // Freeing only when the pointer is nonzero makes repeated Dispose calls harmless,
            // including the finalizer's call after an explicit Dispose.
            if (buffer != System.IntPtr.Zero)
            {
                System.Runtime.InteropServices.Marshal.FreeCoTaskMem(buffer);
                buffer = System.IntPtr.Zero;
                System.GC.SuppressFinalize(this);
            }
        }

        ~MediaBuffer()
        {
            this.Dispose();
        }

        int NativeDefinitions.IMediaBuffer.SetLength(int cbLength)
        {
            // The stored length stays unchanged.
            if (cbLength > this.maxLength)
                return HResult.E_INVALIDARG;

            this.length = cbLength;
            return 0;
        }

        int NativeDefinitions.IMediaBuffer.GetMaxLength(out int pcbMaxLength)
        {
            pcbMaxLength = this.maxLength;
            return 0;
        }

        int NativeDefinitions.IMediaBuffer.GetBufferAndLength(out System.IntPtr ppBuffer, out int pcbLength)
        {
            ppBuffer = this.buffer;
            pcbLength = this.length;
            return 0;
        }

        /// <summary>
        /// Gets or sets the number of valid bytes in the buffer.
        /// </summary>
        public int Length
        {
            get { return this.length; }

            set
            {
                if (value > this.maxLength)
                    throw new System.ArgumentException(StringTable.Text293());

                this.length = value;
            }
        }
        /// <summary>
        /// Loads an unmanaged memory with the given parametrs.
        /// </summary>
        public void LoadData(byte[] data, int bytes)
        {
            // The Length setter runs first, so a byte count over maxLength throws before anything
            // is copied into unmanaged memory.
            this.Length = bytes;
            System.Runtime.InteropServices.Marshal.Copy(data, 0, this.buffer, bytes);
        }
        /// <summary>
        /// Retrieves a data from unmanaged memory with given length.
        /// </summary>
        public void RetrieveData(byte[] data, int offset)
        {
            // Copies exactly Length bytes, so data must have room for offset plus Length.
            System.Runtime.InteropServices.Marshal.Copy(this.buffer, data, offset, this.Length);
        }
    }
}
