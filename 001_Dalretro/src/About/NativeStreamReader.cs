/*
 * Lets native multimedia file I/O read from a managed stream. The constructor registers IoProc as
 * the I/O procedure for a four-character code, so files opened under that code are served from
 * BaseStream. IoProc answers open, close, read and seek messages and keeps the current position in
 * mmioInfo.DiskOffset rather than in the stream. Dispose unregisters it before the stream closes.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Strings;

namespace About
{
    internal class NativeStreamReader : BinaryReader
    {
        /// <summary>
        /// Held in a field so the delegate stays reachable for as long as the reader lives, since
        /// native code calls through it.
        /// </summary>
        private MultimediaIo.IoProcedure ioProc;

        public NativeStreamReader(Stream input)
            : base(input)
        {
            ioProc = new MultimediaIo.IoProcedure(IoProc);
            MultimediaIo.InstallIOProc(MultimediaIo.StringToFourCC(StringTable.Text29(), MultimediaIo.MmioToUpper), ioProc, MultimediaIo.MmioInstallProc);
        }

        private Int32 IoProc(ref MultimediaIo.IoInfo mmioInfo, Int32 message, Int32 param1, Int32 param2)
        {
            switch (message)
            {
                case MultimediaIo.MmioMessageOpen:
                    mmioInfo.DiskOffset = 0;
                    return 0;

                case MultimediaIo.MmioMessageClose:
                    return 0;

                case MultimediaIo.MmioMessageRead:
                    byte[] buffer = new byte[param2];
                    // The stream is repositioned from DiskOffset on every read, so other use of
                    // BaseStream between calls does not shift the data returned.
                    this.BaseStream.Position = mmioInfo.DiskOffset;
                    int read = this.BaseStream.Read(buffer, 0, param2);

                    Marshal.Copy(buffer, 0, new IntPtr(param1), read);

                    mmioInfo.DiskOffset = mmioInfo.DiskOffset + read;
                    return read;

                case MultimediaIo.MmioMessageSeek:
                    // param1 is the offset and param2 the origin. An unknown origin leaves the
                    // offset unchanged, and the new offset is returned either way.
                    switch (param2)
                    {
                        case MultimediaIo.SeekSet:
                            mmioInfo.DiskOffset = param1;
                            break;

                        case MultimediaIo.SeekCur:
                            mmioInfo.DiskOffset = mmioInfo.DiskOffset + param1;
                            break;

                        case MultimediaIo.SeekEnd:
                            mmioInfo.DiskOffset = (Int32)this.BaseStream.Length + param1;
                            break;
                    }
                    return mmioInfo.DiskOffset;
            }

            return -1;
        }

        protected override void Dispose(bool disposing)
        {
            // The IO procedure is removed before the stream is closed, by Close or Dispose alike, so
            // native code cannot call into a closed stream.
            MultimediaIo.InstallIOProc(MultimediaIo.StringToFourCC(StringTable.Text29(), MultimediaIo.MmioToUpper), null, MultimediaIo.MmioRemoveProc);
            base.Dispose(disposing);
        }
    }
}
