/*
 * Declares P/Invoke entry points into Winmm.dll for buffered file I/O and RIFF chunk navigation,
 * with the flag values and structures they take. A caller opens a file with Open, which returns
 * the handle carried here as an int, passes that handle to Descend, Ascend and Read, and finishes
 * with Close. RiffChunk records filled by Descend are handed back to Ascend, while IoInfo and
 * IoProcedure let a custom I/O procedure receive the MmioMessage codes.
 */
using System;
using System.Runtime.InteropServices;

namespace About
{
    internal class MultimediaIo
    {
        public const int SeekSet = 0;
        public const int SeekCur = 1;
        public const int SeekEnd = 2;
        public const int MmioMessageRead = 0;
        public const int MmioMessageWrite = 1;
        public const int MmioMessageSeek = 2;
        public const int MmioMessageOpen = 3;
        public const int MmioMessageClose = 4;
        public const int MmioMessageWriteFlush = 5;
        public const string MmioDll = "Winmm.dll";
        /// <summary>
        /// Masks for decoding Open's flags: the access mode sits in the low two bits and the
        /// sharing mode in bits 4 to 6. For example MmioRead | MmioDenyWrite is 32; 32 &amp; 3
        /// gives 0 (read) and 32 &amp; 112 gives 32 (deny write).
        /// </summary>
        public const int MmioReadWriteMode = 3;
        public const int MmioShareMode = 112;
        public const int MmioCreate = 4096;
        public const int MmioParse = 256;
        public const int MmioDelete = 512;
        public const int MmioExist = 16384;
        public const int MmioAllocBuffer = 65536;
        public const int MmioGetTemp = 131072;
        public const int MmioDirty = 268435456;
        public const int MmioRead = 0;
        public const int MmioWrite = 1;
        public const int MmioReadWrite = 2;
        public const int MmioCompat = 0;
        /// <summary>
        /// Several flags share the value 16: MmioExclusive, MmioFhOpen, MmioEmptyBuffer, MmioToUpper
        /// and MmioFindChunk. Each one means something only to the call it belongs to, so use it
        /// only with that call.
        /// </summary>
        public const int MmioExclusive = 16;
        public const int MmioDenyWrite = 32;
        public const int MmioDenyRead = 48;
        public const int MmioDenyNone = 64;
        public const int MmioFhOpen = 16;
        public const int MmioEmptyBuffer = 16;
        public const int MmioToUpper = 16;
        /// <summary>
        /// MmioInstallProc, MmioRemoveProc and MmioGlobalProc reuse the values of MmioAllocBuffer,
        /// MmioGetTemp and MmioDirty, so they mean something only in InstallIOProc's last argument.
        /// </summary>
        public const int MmioInstallProc = 65536;
        public const int MmioGlobalProc = 268435456;
        public const int MmioRemoveProc = 131072;
        public const int MmioUnicodeProc = 16777216;
        public const int MmioFindProc = 262144;
        public const int MmioFindChunk = 16;
        /// <summary>
        /// The Find flags go to Descend's wFlags; the Create flags below share 32 and 64 with
        /// MmioFindRiff and MmioFindList.
        /// </summary>
        public const int MmioFindRiff = 32;
        public const int MmioFindList = 64;
        public const int MmioCreateRiff = 32;
        public const int MmioCreateList = 64;

        /// <summary>
        /// Installs or removes a custom I/O procedure.
        /// </summary>
        [DllImport(MmioDll, EntryPoint = "mmioInstallIOProc")]
        public static extern IoProcedure InstallIOProc(uint fccIOProc, IoProcedure pIOProc, int cchBuffer);

        [DllImport(MmioDll, EntryPoint = "mmioAscend")]
        public static extern int Ascend(int hmmio, ref RiffChunk pAscendInfo, int wFlags);

        /// <summary>
        /// Both chunk arguments are ref, so a parent chunk record must always be supplied; the
        /// first record receives the fields of the chunk that was found.
        /// </summary>
        [DllImport(MmioDll, EntryPoint = "mmioDescend")]
        public static extern int Descend(int hmmio, ref RiffChunk pChunkInfo, ref RiffChunk pParentChunkInfo, int wFlags);

        [DllImport(MmioDll, EntryPoint = "mmioOpen")]
        public static extern int Open(string pszFileName, ref IoInfo pmmioInfo, int fdwOpen);
        /// <summary>
        /// pch must point to unmanaged memory of at least cch bytes that the caller owns.
        /// </summary>
        [DllImport(MmioDll, EntryPoint = "mmioRead")]
        public static extern int Read(int hmmio, IntPtr pch, int cch);
        [DllImport(MmioDll, EntryPoint = "mmioClose")]
        public static extern int Close(int hmmio, uint fuFlush);
        [DllImport(MmioDll, EntryPoint = "mmioStringToFOURCC")]
        public static extern uint StringToFourCC(string sz, uint wFlags);

        [StructLayout(LayoutKind.Sequential)]
        public struct IoInfo
        {
            public int Flags;
            public uint FccIOProc;
            /// <summary>
            /// Marshalled as a native function pointer; a delegate passed this way, or to
            /// InstallIOProc, has to stay referenced on the managed side for as long as native code
            /// may call it.
            /// </summary>
            public IoProcedure IOProc;
            public uint ErrorReturn;
            public int Task;
            public int BufferLength;
            public IntPtr Buffer;
            public IntPtr BufferNext;
            public IntPtr BufferEndRead;
            public IntPtr BufferEndWrite;
            public int BufferOffset;
            public int DiskOffset;

            /// <summary>
            /// Marshalled inline as exactly three uints rather than as a pointer, which keeps the
            /// fields after it at their native offsets.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
            public uint[] Info;

            public uint Reserved1;
            public uint Reserved2;
            public int Handle;
        }

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int IoProcedure(ref IoInfo pmmioinfo, int uMsg, int lParam1, int lParam2);
        [StructLayout(LayoutKind.Sequential)]
        public struct RiffChunk
        {
            public uint ChunkId;
            public int ChunkSize;
            public uint FormType;
            public uint DataOffset;
            public uint Flags;
        }
    }
}
