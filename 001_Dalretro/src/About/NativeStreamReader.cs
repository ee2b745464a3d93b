using System;
using System.IO;
using System.Runtime.InteropServices;
using Strings;

namespace About
{
    /// <summary>
    /// A BinaryReader that serves a registered multimedia IO procedure from its stream. The message
    /// handling matches AviReader.IoProc.
    /// </summary>
    internal class NativeStreamReader : BinaryReader
    {
        private MultimediaIo.IoProcedure ioProc;

        public NativeStreamReader(Stream input)
            : base(input)
        {
            // The delegate is held in a field so it stays alive for as long as it is installed.
            ioProc = new MultimediaIo.IoProcedure(IoProc);
            MultimediaIo.InstallIOProc(MultimediaIo.StringToFourCC(StringTable.Text29(), 0x10), ioProc, 0x10000);
        }

        private Int32 IoProc(ref MultimediaIo.IoInfo o, Int32 p, Int32 q, Int32 r)
        {
            Int32 ah = Marshal.SizeOf(o);

            switch (p)
            {
                case 3:
                    o.DiskOffset = 0;
                    return 0;

                case 4:
                    return 0;

                case 0:
                    byte[] buffer = new byte[r];
                    this.BaseStream.Position = o.DiskOffset;
                    int read = this.BaseStream.Read(buffer, 0, r);

                    Marshal.Copy(buffer, 0, new IntPtr(q), read);

                    o.DiskOffset = o.DiskOffset + read;
                    return read;

                case 2:
                    p = r;
                    switch (p)
                    {
                        case 0:
                            o.DiskOffset = q;
                            break;

                        case 1:
                            o.DiskOffset = o.DiskOffset + q;
                            break;

                        case 2:
                            o.DiskOffset = (Int32)this.BaseStream.Length + q;
                            break;
                    }
                    return o.DiskOffset;
            }

            return -1;
        }

        protected override void Dispose(bool disposing)
        {
            // The IO procedure is removed before the stream is closed, by Close or Dispose alike, so
            // native code cannot call into a closed stream.
            MultimediaIo.InstallIOProc(MultimediaIo.StringToFourCC(StringTable.Text29(), 0x10), null, 0x20000);
            base.Dispose(disposing);
        }
    }
}
