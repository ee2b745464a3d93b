using System;
using System.IO;
using System.Runtime.InteropServices;

namespace Dalretro.Audio
{
    /// <summary>
    /// Чтение WAVE-потока из памяти
    /// </summary>
    internal class MemoryWave : BinaryReader
    {
        /// <summary>
        /// The delegate is kept in a field so the garbage collector does not collect it while the
        /// native side still holds the installed procedure pointer.
        /// </summary>
        private MmioHelper.MMIOProc iop;
        public MemoryWave(Stream input) : base(input)
        {
            this.iop = new MmioHelper.MMIOProc(this.IOProc);
            // Installs the procedure globally for this four-character code, so only one reader
            // with this code should be active at a time.
            MmioHelper.mmioInstallIOProc (MmioHelper.mmioStringToFOURCC("MEN " , MmioHelper.MMIO_TOUPPER), this.iop,MmioHelper. MMIO_INSTALLPROC);
        }
        /// <summary>
        /// Native callback; lDiskOffset in the passed structure is the only record of the current
        /// read position.
        /// </summary>
        private int IOProc(ref MmioHelper.MMIOINFO lpMMIOInfo, int uMessage, int lParam1, int lParam2)
        {
            switch (uMessage)
            {
                // Open: resets the position to the start of the stream.
                case MmioHelper.MMIOM_OPEN:
                    {
                        // Открытие файла
                        lpMMIOInfo.lDiskOffset = 0;
                        return 0;
                    }
                case MmioHelper.MMIOM_CLOSE:
                    {
                        // Закрытие файла
                        return 0;
                    }
                // Read: lParam1 is the native buffer address and lParam2 the byte count; the count
                // the stream supplied is copied, returned and added to the offset.
                case MmioHelper.MMIOM_READ:
                    {
                        // чтение данных
                        byte[] buf = new byte[lParam2];
                        this.BaseStream.Position = lpMMIOInfo.lDiskOffset;
                        int read = this.BaseStream.Read(buf, 0, lParam2);

                        Marshal.Copy(buf, 0, new IntPtr(lParam1), read);

                        lpMMIOInfo.lDiskOffset += read;

                        return read;
                    }
                // Seek: lParam2 is the origin (0 start, 1 current, 2 end); any other origin leaves
                // the offset unchanged.
                case MmioHelper.MMIOM_SEEK:
                    {
                        // MMIOM_SEEK
                        switch (lParam2)
                        {
                            case MmioHelper.SEEK_SET: lpMMIOInfo.lDiskOffset = lParam1; break;
                            case MmioHelper.SEEK_CUR: lpMMIOInfo.lDiskOffset += lParam1; break;
                            // From the end the result is Length + lParam1, e.g. Length 100,
                            // lParam1 0 gives 100.
                            case MmioHelper.SEEK_END: lpMMIOInfo.lDiskOffset = (int)(this.BaseStream.Length + lParam1); break;
                        }
                        return lpMMIOInfo.lDiskOffset;
                    }
                // Unhandled messages report -1.
                default:
                    {
                        return -1;
                    }
            }
        }
        /// <summary>
        /// The procedure must be removed before the stream closes, by Close or Dispose alike, so the
        /// native side stops calling into a closed reader.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            MmioHelper.mmioInstallIOProc(MmioHelper.mmioStringToFOURCC("MEN ", MmioHelper.MMIO_TOUPPER), null, MmioHelper.MMIO_REMOVEPROC);
            base.Dispose(disposing);
        }

    }
}
