/*
 * Declares the sequential structures, COM interfaces and DllImport entry points of msacm32, winmm
 * and avifil32 that the library's managed code calls. Field order and widths must follow the
 * Windows headers exactly, because callers such as AudioCompressionManager.GetFormatList fill a
 * structure, pass it by ref, and read back what the native side wrote into the same layout. The
 * msacm32 and winmm functions return their result code as an int, 0 meaning success, and leave the
 * check to the caller, as NativeConstants.CheckResult does.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace About
{
    /// <summary>
    /// The rest of NativeDefinitions: the types its declarations name, and the msacm32, winmm and
    /// avifil32 functions the library calls, as Windows declares them.
    /// </summary>
    internal sealed partial class NativeDefinitions
    {
        #region Types
        /// <summary>
        /// ACMFORMATTAGDETAILS.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AcmFormatTagDetails
        {
            /// <summary>
            /// Size must hold Marshal.SizeOf of this struct before any call, since the native side
            /// reads it to learn which layout it was given.
            /// </summary>
            public int Size;
            public int FormatTagIndex;
            public int FormatTag;
            public int FormatSize;
            public int Support;
            public int StandardFormats;
            /// <summary>
            /// 48 characters is the native tag name's fixed length; with CharSet.Auto the character
            /// width follows the platform, so the struct and the function that takes it must use
            /// the same CharSet.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 48)]
            public string FormatTagName;
        }

        /// <summary>
        /// ACMFORMATDETAILS.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public struct AcmFormatDetails
        {
            /// <summary>
            /// GetFormatList sets Size from Marshal.SizeOf before acmFormatEnum reads this struct.
            /// </summary>
            public int Size;
            public int FormatIndex;
            public int FormatTag;
            public int Support;
            /// <summary>
            /// Format points to a buffer of FormatSize bytes that the caller allocates;
            /// GetFormatList sizes it to the largest ACM format and copies each found block out
            /// inside the callback before freeing its own buffer.
            /// </summary>
            public IntPtr Format;
            public int FormatSize;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string FormatName;
        }

        /// <summary>
        /// WAVEHDR.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WaveHeader
        {
            /// <summary>
            /// The IntPtr fields follow pointer width, so the struct is larger in a 64-bit process,
            /// while the int fields stay 32-bit.
            /// </summary>
            public IntPtr Data;
            public int BufferLength;
            public int BytesRecorded;
            public IntPtr User;
            public int Flags;
            public int Loops;
            public IntPtr Next;
            public IntPtr Reserved;
        }

        /// <summary>
        /// DMO_MEDIA_TYPE.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct DmoMediaType
        {
            public Guid MajorType;
            public Guid SubType;
            /// <summary>
            /// A bool field marshals by default as a 4-byte Win32 BOOL, which matches the native
            /// field width.
            /// </summary>
            public bool FixedSizeSamples;
            public bool TemporalCompression;
            public int SampleSize;
            public Guid FormatType;
            /// <summary>
            /// Unknown holds the native pointer as a raw IntPtr; nothing in this struct adds or
            /// releases a reference on it.
            /// </summary>
            public IntPtr Unknown;
            public int FormatSize;
            public IntPtr Format;
        }

        /// <summary>
        /// MP_DATA.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct ParamData
        {
            public float Value;
        }

        /// <summary>
        /// MP_ENVELOPE_SEGMENT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct EnvelopeSegment
        {
            /// <summary>
            /// Start and End are REFERENCE_TIME values, counted in 100-nanosecond units.
            /// </summary>
            public long Start;
            public long End;
            public ParamData StartValue;
            public ParamData EndValue;
            public int Curve;
            public int Flags;
        }

        public enum DmoParamType : int
        {
        }

        public enum PositionFlag : int
        {
        }

        public enum EventCode : int
        {
        }

        public interface IMediaStream
        {
        }

        public interface IAudioData
        {
        }

        public interface ITableProvider
        {
        }

        [ComImport]
        [Guid("d8ad0f58-5494-4102-97c5-ec798e59bcf4")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMediaObject
        {
        }

        [ComImport]
        [Guid("59eff8b9-938c-4a26-82f2-95cb84cdc837")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMediaBuffer
        {
            /// <summary>
            /// PreserveSig hands back the HRESULT as an int instead of throwing; these methods
            /// follow IUnknown in declaration order, which is the vtable order, so they must not be
            /// reordered.
            /// </summary>
            [PreserveSig]
            int SetLength(int cbLength);
            [PreserveSig]
            int GetMaxLength(out int pcbMaxLength);
            [PreserveSig]
            int GetBufferAndLength(out IntPtr ppBuffer, out int pcbLength);
        }
        #endregion

        #region msacm32
        public const string AcmDll = "msacm32.dll";

        /// <summary>
        /// phas receives the stream handle on success; the callback delegate must stay referenced
        /// for as long as native code can call it.
        /// </summary>
        [DllImport(AcmDll, EntryPoint = "acmStreamOpen")]
        public static extern int AcmStreamOpen(ref IntPtr phas, int had, IntPtr pwfxSrc, IntPtr pwfxDst, IntPtr pwfltr, ProcessCallback dwCallback, IntPtr dwInstance, int fdwOpen);

        /// <summary>
        /// pdwOutputBytes receives the byte count needed on the other side of the conversion for
        /// cbInput bytes, as fdwSize selects.
        /// </summary>
        [DllImport(AcmDll, EntryPoint = "acmStreamSize")]
        public static extern int AcmStreamSize(IntPtr has, int cbInput, ref int pdwOutputBytes, int fdwSize);

        /// <summary>
        /// A header has to be prepared before AcmStreamConvert uses it and unprepared before its
        /// buffers are freed or the stream is closed.
        /// </summary>
        [DllImport(AcmDll, EntryPoint = "acmStreamPrepareHeader")]
        public static extern int AcmStreamPrepareHeader(IntPtr has, ref AcmStreamHeader pash, int fdwPrepare);

        [DllImport(AcmDll, EntryPoint = "acmStreamUnprepareHeader")]
        public static extern int AcmStreamUnprepareHeader(IntPtr has, ref AcmStreamHeader pash, int fdwUnprepare);

        [DllImport(AcmDll, EntryPoint = "acmStreamConvert")]
        public static extern int AcmStreamConvert(IntPtr has, ref AcmStreamHeader pash, int fdwConvert);

        [DllImport(AcmDll, EntryPoint = "acmStreamClose")]
        public static extern int AcmStreamClose(IntPtr has, int fdwClose);

        /// <summary>
        /// GetMaxFormatSize passes metric 50 with a null handle and keeps the result only when it
        /// is at least the size of a WaveFormat.
        /// </summary>
        [DllImport(AcmDll, EntryPoint = "acmMetrics")]
        public static extern int AcmMetrics(IntPtr hao, int uMetric, ref int pMetric);

        /// <summary>
        /// The callback runs for each matching format during this call; GetFormatList holds it with
        /// GC.KeepAlive until the call returns.
        /// </summary>
        [DllImport(AcmDll, EntryPoint = "acmFormatEnum", CharSet = CharSet.Auto)]
        public static extern int AcmFormatEnum(IntPtr had, ref AcmFormatDetails pafd, AcmFormatEnumCallback fnCallback, IntPtr dwInstance, int fdwEnum);

        /// <summary>
        /// cbwfxDst is the byte size of the pwfxDst buffer, which GetCompatibleFormat sizes to the
        /// largest ACM format.
        /// </summary>
        [DllImport(AcmDll, EntryPoint = "acmFormatSuggest")]
        public static extern int AcmFormatSuggest(IntPtr had, IntPtr pwfxSrc, IntPtr pwfxDst, int cbwfxDst, int fdwSuggest);
        #endregion

        #region winmm
        /// <summary>
        /// cchText is the builder's capacity in characters; the text written is cut to fit it.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "waveInGetErrorText", CharSet = CharSet.Auto)]
        public static extern int WaveInGetErrorText(int mmrError, StringBuilder pszText, int cchText);

        [DllImport("winmm.dll", EntryPoint = "waveOutGetErrorText", CharSet = CharSet.Auto)]
        public static extern int WaveOutGetErrorText(int mmrError, StringBuilder pszText, int cchText);
        #endregion

        #region avifil32
        public const string AviDll = "avifil32.dll";

        /// <summary>
        /// streamtypeAUDIO, the four-character code 'auds'.
        /// </summary>
        public const int StreamTypeAudio = 0x73647561;

        /// <summary>
        /// AVIFileInit has to run before the other AVIFile calls, and each call to it is balanced
        /// by AVIFileExit.
        /// </summary>
        [DllImport(AviDll, EntryPoint = "AVIFileInit")]
        public static extern void AviFileInit();

        [DllImport(AviDll, EntryPoint = "AVIFileExit")]
        public static extern void AviFileExit();

        [DllImport(AviDll, EntryPoint = "AVIFileOpen", CharSet = CharSet.Auto)]
        public static extern int AviFileOpen(ref int ppfile, string szFile, int uMode, int lpHandler);

        [DllImport(AviDll, EntryPoint = "AVIFileRelease")]
        public static extern int AviFileRelease(int pfile);

        /// <summary>
        /// lParam picks which stream of type fccType to return, counting from 0.
        /// </summary>
        [DllImport(AviDll, EntryPoint = "AVIFileGetStream")]
        public static extern int AviFileGetStream(int pfile, out IntPtr ppavi, int fccType, int lParam);

        /// <summary>
        /// Called with a null lpFormat, this writes only the needed size to lpcbFormat, so a caller
        /// can size the buffer and call again.
        /// </summary>
        [DllImport(AviDll, EntryPoint = "AVIStreamReadFormat")]
        public static extern int AviStreamReadFormat(IntPtr pavi, int lPos, IntPtr lpFormat, ref int lpcbFormat);

        /// <summary>
        /// plBytes and plSamples receive how many bytes and samples were actually read.
        /// </summary>
        [DllImport(AviDll, EntryPoint = "AVIStreamRead")]
        public static extern int AviStreamRead(IntPtr pavi, int lStart, int lSamples, IntPtr lpBuffer, int cbBuffer, ref int plBytes, ref int plSamples);

        /// <summary>
        /// lTime is in milliseconds.
        /// </summary>
        [DllImport(AviDll, EntryPoint = "AVIStreamTimeToSample")]
        public static extern int AviStreamTimeToSample(IntPtr pavi, int lTime);

        [DllImport(AviDll, EntryPoint = "AVIStreamSampleToTime")]
        public static extern int AviStreamSampleToTime(IntPtr pavi, int lSample);

        /// <summary>
        /// The length is counted in samples, not in bytes or milliseconds.
        /// </summary>
        [DllImport(AviDll, EntryPoint = "AVIStreamLength")]
        public static extern int AviStreamLength(IntPtr pavi);
        #endregion
    }
}
