/*
 * Declares the managed shapes that native audio and media calls exchange: structures whose
 * marshaled bytes must match the native layout, enums of native constant values, delegates that
 * native code calls back through function pointers, and COM interfaces whose method order defines
 * vtable slots. Nothing here runs logic, so correctness rests entirely on sizes, field offsets and
 * declaration order. Structures that carry their own size (StructSize, Size) need it set from
 * Marshal.SizeOf of the managed type before the call. Pointer fields such as
 * MixerLineControls.Controls refer to caller-allocated buffers that native code fills. Every COM
 * method is PreserveSig, so results come back as HRESULT integers rather than exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

using Dalretro.Audio;

namespace About
{
    internal sealed partial class NativeDefinitions
    {
        #region Structures
        /// <summary>
        /// MIXERCONTROL. Pack = 2 caps field alignment at 2 bytes, so the 8-byte Bounds union
        /// starts right after the 80 string bytes with no padding; changing the pack or the field
        /// order shifts every later offset the native side reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct MixerControlInfo
        {
            /// <summary>
            /// The native mixer call reads this as cbStruct, the structure length. Set it from
            /// Marshal.SizeOf&lt;MixerControlInfo&gt;() so it always matches the marshaled layout
            /// rather than a hand-counted number.
            /// </summary>
            public UInt32 StructSize;
            public Int32 ControlId;
            public UInt32 ControlType;
            public UInt32 ControlFlags;
            public UInt32 MultipleItems;
            /// <summary>
            /// The struct has no CharSet, so the default ANSI applies and ShortName takes 16 single
            /// bytes inline. It holds at most 15 characters plus the terminator; longer text is cut
            /// when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x10)]
            public string ShortName;
            /// <summary>
            /// Name takes 64 ANSI bytes inline, so it holds at most 63 characters plus the
            /// terminator.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x40)]
            public string Name;
            /// <summary>
            /// Bounds starts at offset 0x64: five 4-byte fields (20 bytes), then 16 + 64 string
            /// bytes. MixerControlBounds declares slots up to 0x14, so Bounds spans 24 bytes and
            /// Metrics starts at 0x7C. The whole structure marshals as 0x94 (148) bytes.
            /// </summary>
            public MixerControlBounds Bounds;
            public MixerControlMetrics Metrics;
        }
        /// <summary>
        /// The Metrics union of MIXERCONTROL.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct MixerControlMetrics
        {
            /// <summary>
            /// StepCount, CustomDataSize and Reserved0 share offset 0, so writing any one of them
            /// overwrites the other two; only the Reserved fields at 0x08 and up occupy separate
            /// storage.
            /// </summary>
            [FieldOffset(0x00)]
            public UInt32 StepCount;
            /// <summary>
            /// Which of the three aliased names is meaningful depends on ControlType. The bytes are
            /// the same either way; only the name the caller reads through changes.
            /// </summary>
            [FieldOffset(0x00)]
            public UInt32 CustomDataSize;
            [FieldOffset(0x00)]
            public UInt32 Reserved0;
            /// <summary>
            /// The explicit offsets make this union 24 bytes (six 4-byte slots from 0x00 to 0x14),
            /// so it adds 24 bytes to MixerControlInfo, not 4.
            /// </summary>
            [FieldOffset(0x04)]
            public UInt32 Reserved1;
            [FieldOffset(0x08)]
            public UInt32 Reserved2;
            [FieldOffset(0x0C)]
            public UInt32 Reserved3;
            [FieldOffset(0x10)]
            public UInt32 Reserved4;
            [FieldOffset(0x14)]
            public UInt32 Reserved5;
        }
        #endregion

        /// <summary>
        /// MIXERCONTROL_CONTROLTYPE values.
        /// </summary>
        public enum MixerControlType : uint
        {
            /// <summary>
            /// These values go to native code unchanged, so each must equal the native constant bit
            /// for bit. Related types share their high 16 bits, for example Boolean 0x20010000,
            /// OnOff 0x20010001 and Mute 0x20010002 all start with 0x2001 and differ only in the
            /// low word. Custom is zero, so a bitwise test for it always succeeds.
            /// </summary>
            Custom = 0x00000000,
            BooleanMeter = 0x10010000,
            SignedMeter = 0x10020000,
            PeakMeter = 0x10020001,
            UnsignedMeter = 0x10030000,
            Boolean = 0x20010000,
            OnOff = 0x20010001,
            Mute = 0x20010002,
            Mono = 0x20010003,
            Loudness = 0x20010004,
            StereoEnhance = 0x20010005,
            BassBoost = 0x20012277,
            Button = 0x21010000,
            /// <summary>
            /// Source order is not value order: Decibels 0x30040000 is declared before Signed
            /// 0x30020000. Enum.GetValues sorts by value, so code that iterates the enum sees
            /// Signed first.
            /// </summary>
            Decibels = 0x30040000,
            Signed = 0x30020000,
            Unsigned = 0x30030000,
            Percent = 0x30050000,
            Slider = 0x40020000,
            Pan = 0x40020001,
            QSoundPan = 0x40020002,
            Fader = 0x50030000,
            Volume = 0x50030001,
            Bass = 0x50030002,
            Treble = 0x50030003,
            Equalizer = 0x50030004,
            SingleSelect = 0x70010000,
            Mux = 0x70010001,
            MultipleSelect = 0x71010000,
            Mixer = 0x71010001,
            /// <summary>
            /// MicroTime and MilliTime are declared after the 0x7 values but are smaller (0x6...).
            /// A sorted listing puts them before SingleSelect.
            /// </summary>
            MicroTime = 0x60030000,
            MilliTime = 0x61030000,
        }

        /// <summary>
        /// MIXERLINE_COMPONENTTYPE values.
        /// </summary>
        public enum MixerLineComponentType : int
        {
            /// <summary>
            /// Several names share a value (DestinationFirst and DestinationUndefined,
            /// DestinationVoiceIn and DestinationLast, and so on),
            /// so ToString or Enum.GetName returns only one of them; compare by value, not by name.
            /// </summary>
            DestinationFirst = 0,
            DestinationUndefined = 0,
            DestinationDigital = 1,
            DestinationLine = 2,
            DestinationMonitor = 3,
            DestinationSpeakers = 4,
            DestinationHeadphones = 5,
            DestinationTelephone = 6,
            DestinationWaveIn = 7,
            DestinationVoiceIn = 8,
            DestinationLast = 8,
            /// <summary>
            /// Sources start at 4096 (0x1000) and destinations stay within 0 to 8. A value is
            /// therefore a source when it lies between SourceFirst and SourceLast inclusive (4096
            /// to 4106), and a destination when it lies between DestinationFirst and
            /// DestinationLast (0 to 8).
            /// </summary>
            SourceFirst = 4096,
            SourceUndefined = 4096,
            SourceDigital = 4097,
            SourceLine = 4098,
            SourceMicrophone = 4099,
            SourceSynthesizer = 4100,
            SourceCompactDisc = 4101,
            SourceTelephone = 4102,
            SourcePCSpeaker = 4103,
            SourceWaveOut = 4104,
            SourceAuxiliary = 4105,
            SourceAnalog = 4106,
            SourceLast = 4106,
        }

        public enum SeekMode : int
        {
            Mode0 = 0,
            Mode1 = 1,
            Mode2 = 2,
            Mode3 = 3,
            Mode4 = 4,
        }

        /// <summary>
        /// GCHandle is a struct that wraps one pointer, so the instance argument marshals as a
        /// pointer-sized value. The callback can reach the managed object through instance.Target,
        /// which works only while the handle passed to the enumeration is still allocated. The
        /// delegate itself must stay referenced until the enumeration call returns, or the garbage
        /// collector may reclaim it while native code still holds its function pointer.
        /// </summary>
        public delegate bool AcmFormatTagEnumCallbackHandle(int id, ref AcmFormatTagDetails details, GCHandle instance, int support);

        /// <summary>
        /// Same contract as the format-tag variant: the GCHandle in instance must remain allocated
        /// for the whole enumeration, and the delegate must stay referenced until the call returns.
        /// </summary>
        public delegate bool AcmFormatEnumCallbackHandle(int id, ref AcmFormatDetails details, GCHandle instance, int support);

        /// <summary>
        /// MMTIME.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct MmTime
        {
            /// <summary>
            /// Type sits at offset 0 and every other field starts at 0x04 or later, so the type is
            /// never overwritten by the value it describes.
            /// </summary>
            [FieldOffset(0x00)]
            public TimeFormat Type;
            /// <summary>
            /// Type decides which overlay at 0x04 holds the meaningful value. Reading another
            /// overlay gives a reinterpretation of the same bytes, not a conversion.
            /// </summary>
            [FieldOffset(0x04)]
            public Int32 Milliseconds;
            /// <summary>
            /// Milliseconds, Samples, Bytes, Ticks and SongPointerPosition all alias the same four
            /// bytes at 0x04, so a value written through one is read back unchanged through the
            /// others, differing only in signedness.
            /// </summary>
            [FieldOffset(0x04)]
            public Int32 Samples;
            [FieldOffset(0x04)]
            public UInt32 Bytes;
            [FieldOffset(0x04)]
            public UInt32 Ticks;
            /// <summary>
            /// Hour to Frame overlay the 32-bit value at 0x04 in little-endian order, so Hour is its
            /// low byte; for example SongPointerPosition = 0x11223344 reads Hour = 0x44 and
            /// Frame = 0x11. FramesPerSecond to Pad1 fall past that value, at 0x08 to 0x0B.
            /// </summary>
            [FieldOffset(0x04)]
            public byte Hour;
            [FieldOffset(0x05)]
            public byte Minute;
            [FieldOffset(0x06)]
            public byte Second;
            [FieldOffset(0x07)]
            public byte Frame;
            /// <summary>
            /// FramesPerSecond through Pad1 fill offsets 0x08 to 0x0B, the last bytes declared. The
            /// union therefore ends there and MmTime marshals as 12 bytes.
            /// </summary>
            [FieldOffset(0x08)]
            public byte FramesPerSecond;
            [FieldOffset(0x09)]
            public byte Dummy;
            [FieldOffset(0x0A)]
            public byte Pad0;
            [FieldOffset(0x0B)]
            public byte Pad1;
            [FieldOffset(0x04)]
            public UInt32 SongPointerPosition;
        }

        /// <summary>
        /// The native wave layer calls this delegate through a function pointer, so the delegate
        /// must stay referenced for as long as the device can deliver messages. The instance
        /// GCHandle must likewise stay allocated until no further callback can arrive.
        /// </summary>
        public delegate void WaveCallback(IntPtr handle, int message, GCHandle instance, WaveHeader header, int reserved);

        /// <summary>
        /// ACMFORMATCHOOSE.
        /// </summary>
        public struct AcmFormatChoose
        {
            /// <summary>
            /// Without a StructLayout attribute this struct uses sequential layout with ANSI
            /// strings. Title, Name and TemplateName marshal as pointers to strings, while
            /// FormatTag (48 bytes) and FormatName (128 bytes) are stored inline. Hook marshals as
            /// a function pointer, so the delegate must stay referenced while native code may call
            /// it.
            /// </summary>
            public Int32 Size;
            public Int32 Style;
            public IntPtr Owner;
            public IntPtr Format;
            public Int32 FormatSize;
            public string Title;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x30)]
            public string FormatTag;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x80)]
            public string FormatName;
            public string Name;
            public Int32 NameSize;
            public Int32 EnumFlags;
            public IntPtr EnumFormat;
            public Int32 Instance;
            public string TemplateName;
            public IntPtr CustomData;
            public ProcessCallback Hook;
        }

        /// <summary>
        /// ACMSTREAMHEADER.
        /// </summary>
        public struct AcmStreamHeader
        {
            /// <summary>
            /// Size must hold the marshaled length of this header before it is passed to native
            /// code.
            /// </summary>
            public Int32 Size;
            public Int32 Status;
            public IntPtr User;
            /// <summary>
            /// Source and Destination point to caller-owned buffers of SourceLength and
            /// DestinationLength bytes. Native code reports how much of each it actually consumed
            /// or produced in the matching LengthUsed field.
            /// </summary>
            public IntPtr Source;
            public Int32 SourceLength;
            public Int32 SourceLengthUsed;
            public IntPtr SourceUser;
            public IntPtr Destination;
            public Int32 DestinationLength;
            public Int32 DestinationLengthUsed;
            public IntPtr DestinationUser;
            /// <summary>
            /// ByValArray with SizeConst 15 places 15 UInt32 values (60 bytes) inline, and they are
            /// read back as a 15-element array.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 15)]
            public UInt32[] ReservedDriver;
        }

        public delegate bool AcmDriverEnumCallback(int id, IntPtr instance, int support);

        /// <summary>
        /// Default sequential layout: three Int32 fields at offsets 0, 4 and 8, followed by four
        /// inline Int32 slots. The struct marshals as 28 bytes.
        /// </summary>
        public struct IndexedBlock
        {
            public Int32 Index;
            public Int32 Length;
            public Int32 Offset;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
            public Int32[] Slots;
        }

        public delegate bool AcmFilterTagEnumCallback(int id, ref AcmFilterTagDetails details, IntPtr instance, int support);

        /// <summary>
        /// With Pack = 1 no padding is inserted, so the pointer fields can be unaligned. Data sits
        /// at offset 24 and Id directly after it: offset 28 on 32-bit, 32 on 64-bit. The total is
        /// 44 bytes on 32-bit and 52 on 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct PacketHeader
        {
            public UInt32 Sequence;
            public UInt32 Timestamp;
            public UInt32 Duration;
            public UInt32 Flags;
            public UInt32 Size;
            public UInt32 Checksum;
            public IntPtr Data;
            public UInt32 Id;
            public IntPtr Extra;
            public UInt32 Tag;
            public UInt32 Reserved;
        }

        /// <summary>
        /// AVISTREAMINFO.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct AviStreamInfo
        {
            /// <summary>
            /// Pack = 1 with two shorts keeps every offset exact. Priority is at 16, Language at
            /// 18, Scale at 20, Frame at 52, EditCount at 68, FormatChangeCount at 72 and Name at
            /// 76. The struct totals 204 bytes.
            /// </summary>
            public int Type;
            public int Handler;
            public int Flags;
            public int Caps;
            public short Priority;
            public short Language;
            public int Scale;
            public int Rate;
            public int Start;
            public int Length;
            public int InitialFrames;
            public int SuggestedBufferSize;
            public int Quality;
            public int SampleSize;
            /// <summary>
            /// Frame is placed inline in the middle, so changing Rect's size moves EditCount,
            /// FormatChangeCount and Name.
            /// </summary>
            public Rect Frame;
            public int EditCount;
            public int FormatChangeCount;
            /// <summary>
            /// Name must be exactly 64 ushorts (128 bytes) when marshaled.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x40)]
            public ushort[] Name;
        }

        /// <summary>
        /// Methods redeclared with new must keep the base interface's order: the COM vtable is
        /// built from declaration order, and GetAudioData only works if it comes after all the
        /// IStreamSample slots.
        /// </summary>
        [ComImport]
        [Guid("345FEE00-ABA5-11D0-8212-00C04FC32C45")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IAudioStreamSample : IStreamSample
        {
            [PreserveSig]
            new int GetMediaStream([MarshalAs(UnmanagedType.Interface)] out IMediaStream stream);
            [PreserveSig]
            new int GetSampleTimes(out long startTime, out long endTime, out long currentTime);
            [PreserveSig]
            new int SetSampleTimes([In] ref long start, [In] ref long stop);
            /// <summary>
            /// Whatever the native side does with the event handle, the handle stays owned by the
            /// caller.
            /// </summary>
            [PreserveSig]
            new int Update([In] int flags, [In] IntPtr eventHandle, [In] [MarshalAs(UnmanagedType.Interface)] IStreamSample apcFunction, [In] int apcData);
            [PreserveSig]
            new int CompletionStatus([In] int flags, [In] int milliseconds);
            /// <summary>
            /// The call returns an HRESULT: a negative value means failure and audioData should not
            /// be used.
            /// </summary>
            [PreserveSig]
            int GetAudioData([MarshalAs(UnmanagedType.Interface)] out IAudioData audioData);
        }

        /// <summary>
        /// Pack = 4 puts Mode right after the interface pointer, at offset 4 on 32-bit and 8 on
        /// 64-bit. Channels follows with 128 shorts (256 bytes). The struct totals 264 bytes on
        /// 32-bit and 268 on 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct TrackInfo
        {
            [MarshalAs(UnmanagedType.Interface)]
            public IMediaObject Node;
            public Visibility Mode;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x80)]
            public short[] Channels;
        }

        /// <summary>
        /// This is a standard COM enumerator. Next returns 0 (S_OK) when all requested items were
        /// produced and 1 (S_FALSE) when fewer were, which usually marks the end. Because of
        /// PreserveSig, 1 arrives as a plain return value rather than an exception, so a loop
        /// should stop on any value other than 0. Reset rewinds the enumerator, and Clone copies it
        /// together with its current position.
        /// </summary>
        [ComImport]
        [Guid("89C31040-846B-11CE-97D3-00AA0055595A")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumMediaTypes
        {
            [PreserveSig]
            int Next([In] int count, [MarshalAs(UnmanagedType.LPStruct)] out DmoMediaType format, out int fetched);
            [PreserveSig]
            int Skip([In] int count);
            [PreserveSig]
            int Reset();
            [PreserveSig]
            int Clone([MarshalAs(UnmanagedType.Interface)] out IEnumMediaTypes clone);
        }

        /// <summary>
        /// SizeParamIndex = 0 makes the marshaler size the items array from count. Under COM
        /// enumerator rules, fetched may be IntPtr.Zero only when count is 1; otherwise it must
        /// point to an int that receives the number of items returned.
        /// </summary>
        [ComImport]
        [SuppressUnmanagedCodeSecurity]
        [Guid("56a86893-0ad4-11ce-b03a-0020af0ba770")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IEnumFilters
        {
            [PreserveSig]
            int Next([In] int count, [Out] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 0)] IMediaObject[] items, [In] IntPtr fetched);
            [PreserveSig]
            int Skip([In] int count);
            [PreserveSig]
            int Reset();
            [PreserveSig]
            int Clone(out IEnumFilters clone);
        }

        public enum Direction : int
        {
            Any = 0,
            Input = 1,
            Output = 2,
        }

        /// <summary>
        /// Label stores 32 ANSI bytes inline, so it holds at most 31 characters. Default layout
        /// gives offsets 0, 4, 8, 10, 12 and 16, for 48 bytes in total.
        /// </summary>
        public struct LabelInfo
        {
            public UInt32 Flags;
            public UInt32 Mask;
            public UInt16 Major;
            public UInt16 Minor;
            public UInt32 Tag;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x20)]
            public string Label;
        }

        /// <summary>
        /// Minimum and Maximum share storage with their unsigned twins and with Reserved0 and
        /// Reserved1. The control type decides whether to read the signed or unsigned view. For
        /// example, UnsignedMaximum 0xFFFF reads as Maximum 65535, while 0xFFFFFFFF reads as
        /// Maximum -1.
        /// </summary>
        [StructLayout(LayoutKind.Explicit)]
        public struct MixerControlBounds
        {
            [FieldOffset(0x00)]
            public Int32 Minimum;
            [FieldOffset(0x04)]
            public Int32 Maximum;
            [FieldOffset(0x00)]
            public UInt32 UnsignedMinimum;
            [FieldOffset(0x04)]
            public UInt32 UnsignedMaximum;
            [FieldOffset(0x00)]
            public UInt32 Reserved0;
            [FieldOffset(0x04)]
            public UInt32 Reserved1;
            [FieldOffset(0x08)]
            public UInt32 Reserved2;
            [FieldOffset(0x0C)]
            public UInt32 Reserved3;
            [FieldOffset(0x10)]
            public UInt32 Reserved4;
            [FieldOffset(0x14)]
            public UInt32 Reserved5;
        }

        /// <summary>
        /// MIXERLINECONTROLS. CharSet.Auto has no effect on layout here because the struct contains
        /// no strings. The explicit offsets put Controls at 0x14, which is not 8-byte aligned on
        /// 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, CharSet = CharSet.Auto)]
        public struct MixerLineControls
        {
            /// <summary>
            /// Size must hold the marshaled length of this structure: 24 bytes on 32-bit and 28 on
            /// 64-bit, because Controls starts at 0x14.
            /// </summary>
            [FieldOffset(0x00)]
            public Int32 Size;
            [FieldOffset(0x04)]
            public UInt32 LineId;
            /// <summary>
            /// ControlId and ControlType overlay the same 4 bytes: a query names either one
            /// control or one control type.
            /// </summary>
            [FieldOffset(0x08)]
            public UInt32 ControlId;
            [FieldOffset(0x08)]
            public MixerControlType ControlType;
            /// <summary>
            /// The caller allocates Controls as ControlCount entries of ControlSize bytes each.
            /// With ControlSize set to the 148 bytes of MixerControlInfo, three controls need a
            /// 444-byte buffer, and entry i starts at Controls + i * 148.
            /// </summary>
            [FieldOffset(0x0C)]
            public Int32 ControlCount;
            [FieldOffset(0x10)]
            public Int32 ControlSize;
            [FieldOffset(0x14)]
            public IntPtr Controls;
        }

        /// <summary>
        /// MIXER_OBJECTF values.
        /// </summary>
        public enum MixerObjectFlags : uint
        {
            /// <summary>
            /// The high bit (0x80000000) marks a handle and is added to a base value; for example
            /// HWaveOut = HMixer | WaveOut = 0x90000000, and likewise HWaveIn, HMidiOut and HMidiIn.
            /// </summary>
            Handle = 0x80000000,
            Mixer = 0x00000000,
            /// <summary>
            /// Handle and HMixer share 0x80000000, and Mixer is zero, so Mixer is never detected
            /// with a HasFlag test.
            /// </summary>
            HMixer = 0x80000000,
            /// <summary>
            /// Each device family uses its own high nibble (0x1 to 0x5), so the family is recovered
            /// by masking with 0x70000000 after clearing the Handle bit.
            /// </summary>
            WaveOut = 0x10000000,
            HWaveOut = 0x90000000,
            WaveIn = 0x20000000,
            HWaveIn = 0xA0000000,
            MidiOut = 0x30000000,
            HMidiOut = 0xB0000000,
            MidiIn = 0x40000000,
            HMidiIn = 0xC0000000,
            /// <summary>
            /// No handle form of Aux is declared, so Aux is always used without the Handle bit.
            /// </summary>
            Aux = 0x50000000,
        }

        /// <summary>
        /// The values jump from 2 to 15. Casting an int such as 3 yields an undeclared value, which
        /// Enum.IsDefined reports as false.
        /// </summary>
        public enum Level : int
        {
            Level0 = 0,
            Level1 = 1,
            Level2 = 2,
            Level15 = 15,
        }

        /// <summary>
        /// A single Int32 field, so it marshals as 4 bytes, the same as a ref int argument.
        /// </summary>
        public struct ValueHolder
        {
            public Int32 Value;
        }

        /// <summary>
        /// WAVEFORMATEX.
        /// </summary>
        public struct WaveFormatEx
        {
            /// <summary>
            /// For PCM, BlockAlign is Channels * BitsPerSample / 8 and AvgBytesPerSec is
            /// SamplesPerSec * BlockAlign. For 44100 Hz stereo 16-bit, BlockAlign is 4 and
            /// AvgBytesPerSec is 176400.
            /// </summary>
            public short FormatTag;
            public short Channels;
            public int SamplesPerSec;
            public int AvgBytesPerSec;
            public short BlockAlign;
            public short BitsPerSample;
            /// <summary>
            /// ExtraSize counts the format-specific bytes that follow the structure in memory, and
            /// is 0 for plain PCM.
            /// </summary>
            public short ExtraSize;
        }

        public delegate bool AcmFormatTagEnumCallback(int id, ref AcmFormatTagDetails details, IntPtr instance, int support);

        public delegate bool AcmFormatEnumCallback(int id, ref AcmFormatDetails details, IntPtr instance, int support);

        /// <summary>
        /// WAVEINCAPS.
        /// </summary>
        public struct WaveInCaps
        {
            /// <summary>
            /// ProductName takes 32 ANSI bytes inline, so names longer than 31 characters are cut.
            /// The fields sum to 48 bytes.
            /// </summary>
            public UInt16 ManufacturerId;
            public UInt16 ProductId;
            public UInt32 DriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x20)]
            public string ProductName;
            /// <summary>
            /// Formats is a bit mask of the standard formats the device supports; test it with
            /// bitwise AND against the native format bits.
            /// </summary>
            public UInt32 Formats;
            public UInt16 Channels;
            public UInt16 Reserved1;
        }

        public delegate int ProcessCallback(IntPtr handle, int message, IntPtr firstParam, IntPtr secondParam);

        public delegate bool AcmDriverEnumCallbackHandle(int id, GCHandle instance, int support);

        public delegate int FilterCallback(IntPtr handle, int message, int instance, int firstParam, int secondParam);

        /// <summary>
        /// ACMFILTERTAGDETAILS.
        /// </summary>
        public struct AcmFilterTagDetails
        {
            /// <summary>
            /// Size must hold the marshaled length before the structure is passed in. Six ints plus
            /// 48 inline ANSI bytes make 72.
            /// </summary>
            public int Size;
            public int FilterTagIndex;
            public int FilterTag;
            public int FilterSize;
            public int Support;
            public int StandardFilters;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x30)]
            public string FilterTagName;
        }

        /// <summary>
        /// RECT.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]
        public struct Rect
        {
            /// <summary>
            /// Four 4-byte fields make Rect 16 bytes, which is what places EditCount at offset 68
            /// in AviStreamInfo.
            /// </summary>
            public UInt32 Left;
            public UInt32 Top;
            public UInt32 Right;
            public UInt32 Bottom;
        }

        [ComImport]
        [Guid("B502D1BE-9A57-11D0-8FDE-00C04FD9189D")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IStreamSample
        {
            /// <summary>
            /// The returned HRESULT must be checked by the caller. A negative value is a failure,
            /// and out arguments are not meaningful after one.
            /// </summary>
            [PreserveSig]
            int GetMediaStream([MarshalAs(UnmanagedType.Interface)] out IMediaStream stream);
            [PreserveSig]
            int GetSampleTimes(out long startTime, out long endTime, out long currentTime);
            [PreserveSig]
            int SetSampleTimes([In] ref long start, [In] ref long stop);
            /// <summary>
            /// apcFunction and apcData describe an optional completion routine, and eventHandle an
            /// optional event to signal when the update finishes.
            /// </summary>
            [PreserveSig]
            int Update([In] int flags, [In] IntPtr eventHandle, [In] [MarshalAs(UnmanagedType.Interface)] IStreamSample apcFunction, [In] int apcData);
            [PreserveSig]
            int CompletionStatus([In] int flags, [In] int milliseconds);
        }

        public enum Visibility : int
        {
            Hidden = 0,
            Visible = 1,
        }

        /// <summary>
        /// Samples fills offsets 0 to 255 (128 shorts). Table's interface pointer follows at 256,
        /// which is 4-aligned, giving 260 bytes on 32-bit and 264 on 64-bit.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct ProfileInfo
        {
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 0x80)]
            public short[] Samples;
            [MarshalAs(UnmanagedType.Interface)]
            public ITableProvider Table;
        }

        /// <summary>
        /// Times are in 100-nanosecond units. AdviseTime signals eventHandle once, at baseTime +
        /// streamTime. AdvisePeriodic releases semaphore every periodTime starting at startTime.
        /// Each call returns a cookie that Unadvise needs to cancel the request.
        /// </summary>
        [ComImport]
        [Guid("56A86897-0AD4-11CE-B03A-0020AF0BA770")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IReferenceClock
        {
            [PreserveSig]
            int GetTime(out long time);
            [PreserveSig]
            int AdviseTime([In] long baseTime, [In] long streamTime, [In] IntPtr eventHandle, out int cookie);
            [PreserveSig]
            int AdvisePeriodic([In] long startTime, [In] long periodTime, [In] IntPtr semaphore, out int cookie);
            [PreserveSig]
            int Unadvise([In] int cookie);
        }

        public struct IntRect
        {
            public int X;
            public int Y;
            public int Width;
            public int Height;
        }

        /// <summary>
        /// GetNumberOfCapabilities reports how many entries GetStreamCaps can return and how large
        /// each config block is. Valid indexes run from 0 to count - 1, and config must point to a
        /// buffer of at least size bytes.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [SuppressUnmanagedCodeSecurity]
        [Guid("C6E13340-30AC-11d0-A18C-00A0C9118956")]
        public interface IAMStreamConfig
        {
            [PreserveSig]
            int SetFormat([In] [MarshalAs(UnmanagedType.LPStruct)] DmoMediaType format);
            [PreserveSig]
            int GetFormat(out DmoMediaType format);
            [PreserveSig]
            int GetNumberOfCapabilities(out int count, out int size);
            [PreserveSig]
            int GetStreamCaps([In] int index, out DmoMediaType format, [In] IntPtr config);
        }

        /// <summary>
        /// Each capability is a separate bit, so values combine with |; for example CurveJump |
        /// CurveLinear is 0x0003. None is zero, so testing it with HasFlag is always true.
        /// </summary>
        [Flags]
        /// <summary>
        /// MP_CAPS values.
        /// </summary>
        public enum ParamCapabilities : int
        {
            None = 0x0000,
            CurveJump = 0x0001,
            CurveLinear = 0x0002,
            CurveSquare = 0x0004,
            CurveInverseSquare = 0x0008,
            CurveSine = 0x0010,
        }

        /// <summary>
        /// GetParamText returns a pointer to native memory that the caller owns and releases with
        /// Marshal.FreeCoTaskMem after reading it.
        /// </summary>
        [ComImport]
        [SuppressUnmanagedCodeSecurity]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [Guid("6D6CBB60-A223-44AA-842F-A2F06750BE6D")]
        public interface IMediaParamInfo
        {
            [PreserveSig]
            int GetParamCount(out int count);
            [PreserveSig]
            int GetParamInfo([In] int index, out ParamInfo info);
            [PreserveSig]
            int GetParamText([In] int index, out IntPtr handle);
            [PreserveSig]
            int GetNumTimeFormats(out int flags);
            [PreserveSig]
            int GetSupportedTimeFormat([In] int index, out Guid id);
            [PreserveSig]
            int GetCurrentTimeFormat(out Guid id, out int value);
        }

        /// <summary>
        /// MP_PARAMINFO. Unicode makes the ByValTStr fields 32 UTF-16 characters each (64 bytes
        /// apiece); they still hold at most 31 characters plus the terminator.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 4, CharSet = CharSet.Unicode)]
        public struct ParamInfo
        {
            public DmoParamType Type;
            public ParamCapabilities Capabilities;
            public ParamData MinValue;
            public ParamData MaxValue;
            public ParamData NeutralValue;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x20)]
            public string UnitText;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 0x20)]
            public string Label;
        }

        /// <summary>
        /// SizeParamIndex = 1 sizes the segments array from the count parameter, so count must not
        /// exceed segments.Length. FlushEnvelope removes envelope segments between start and stop
        /// for the parameter at index.
        /// </summary>
        [ComImport]
        [SuppressUnmanagedCodeSecurity]
        [Guid("6D6CBB61-A223-44AA-842F-A2F06750BE6E")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMediaParams
        {
            [PreserveSig]
            int GetParam([In] int index, out ParamData value);
            [PreserveSig]
            int SetParam([In] int index, [In] ParamData value);
            [PreserveSig]
            int AddEnvelope([In] int index, [In] int count, [In] [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] EnvelopeSegment[] segments);
            [PreserveSig]
            int FlushEnvelope([In] int index, [In] long start, [In] long stop);
            [PreserveSig]
            int SetTimeFormat([In] Guid id, [In] int value);
        }

        /// <summary>
        /// PreserveSig means an implementation's return value reaches native code unchanged as the
        /// HRESULT.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        [SuppressUnmanagedCodeSecurity]
        [Guid("670d1d20-a068-11d0-b3f0-00aa003761c5")]
        public interface IAMCopyCaptureFileProgress
        {
            [PreserveSig]
            int Progress(int flags);
        }

        /// <summary>
        /// A dual interface places the four IDispatch methods after IUnknown in the vtable, so
        /// GetDuration occupies slot 7. Positions and times are doubles in seconds.
        /// </summary>
        [ComImport]
        [Guid("56a868b2-0ad4-11ce-b03a-0020af0ba770")]
        [SuppressUnmanagedCodeSecurity]
        [InterfaceType(ComInterfaceType.InterfaceIsDual)]
        public interface IMediaPosition
        {
            [PreserveSig]
            int GetDuration(out double value);
            [PreserveSig]
            int SetCurrentPosition([In] double value);
            [PreserveSig]
            int GetCurrentPosition(out double value);
            [PreserveSig]
            int GetStopTime(out double value);
            [PreserveSig]
            int SetStopTime([In] double value);
            [PreserveSig]
            int GetPrerollTime(out double value);
            [PreserveSig]
            int SetPrerollTime([In] double value);
            [PreserveSig]
            int SetRate([In] double value);
            [PreserveSig]
            int GetRate(out double value);
            [PreserveSig]
            int CanSeekForward(out PositionFlag value);
            [PreserveSig]
            int CanSeekBackward(out PositionFlag value);
        }

        /// <summary>
        /// Each successful GetEvent must be followed by FreeEventParams with the same code and
        /// parameters, or the resources those parameters refer to stay allocated. The handle from
        /// GetEventHandle belongs to the interface and is not closed by the caller. Timeouts are in
        /// milliseconds.
        /// </summary>
        [ComImport]
        [InterfaceType(ComInterfaceType.InterfaceIsDual)]
        [Guid("56a868b6-0ad4-11ce-b03a-0020af0ba770")]
        [SuppressUnmanagedCodeSecurity]
        public interface IMediaEvent
        {
            [PreserveSig]
            int GetEventHandle(out IntPtr handle);
            [PreserveSig]
            int GetEvent(out EventCode code, out IntPtr firstParam, out IntPtr secondParam, [In] int timeout);
            [PreserveSig]
            int WaitForCompletion([In] int timeout, out EventCode code);
            [PreserveSig]
            int CancelDefaultHandling([In] EventCode code);
            [PreserveSig]
            int RestoreDefaultHandling([In] EventCode code);
            [PreserveSig]
            int FreeEventParams([In] EventCode code, [In] IntPtr firstParam, [In] IntPtr secondParam);
        }

        /// <summary>
        /// Feature0 is zero, so HasFlag(Feature0) is true for every value; test Feature1 with a
        /// bitwise AND instead.
        /// </summary>
        [Flags]
        public enum FeatureSet : int
        {
            Feature0 = 0x0000,
            Feature1 = 0x0001,
        }

        public enum Stage : int
        {
            Stage00 = 0,
            Stage01 = 1,
            Stage02 = 2,
            Stage03 = 3,
            Stage04 = 4,
            Stage05 = 5,
            Stage06 = 6,
            Stage07 = 7,
            Stage08 = 8,
            Stage09 = 9,
            Stage10 = 10,
            Stage11 = 11,
        }

        /// <summary>
        /// WS_ window styles.
        /// </summary>
        [Flags]
        public enum WindowStyles : int
        {
            Overlapped = 0x0000,
            /// <summary>
            /// 0x80000000 exceeds int.MaxValue, so unchecked reinterprets it as -2147483648. Any
            /// style containing Popup is therefore negative as an int.
            /// </summary>
            Popup = unchecked((int)0x80000000),
            Child = 0x40000000,
            Minimize = 0x20000000,
            Visible = 0x10000000,
            Disabled = 0x08000000,
            ClipSiblings = 0x04000000,
            ClipChildren = 0x02000000,
            Maximize = 0x01000000,
            /// <summary>
            /// Caption covers two bits, so it equals Border | DialogFrame. MinimizeBox and
            /// MaximizeBox duplicate Group and TabStop, so checking whether one of those flags is
            /// set cannot tell it apart from its duplicate.
            /// </summary>
            Caption = 0x00C00000,
            Border = 0x00800000,
            DialogFrame = 0x00400000,
            VScroll = 0x00200000,
            HScroll = 0x00100000,
            SystemMenu = 0x00080000,
            ThickFrame = 0x00040000,
            Group = 0x00020000,
            TabStop = 0x00010000,
            MinimizeBox = 0x00020000,
            MaximizeBox = 0x00010000,
        }

        /// <summary>
        /// Volume runs from 0 (full) down to -10000 (silence) in hundredths of a decibel. Balance
        /// runs from -10000 (left only) through 0 (centered) to 10000 (right only).
        /// </summary>
        [ComImport]
        [SuppressUnmanagedCodeSecurity]
        [InterfaceType(ComInterfaceType.InterfaceIsDual)]
        [Guid("56a868b3-0ad4-11ce-b03a-0020af0ba770")]
        public interface IBasicAudio
        {
            [PreserveSig]
            int SetVolume([In] int value);
            [PreserveSig]
            int GetVolume(out int value);
            [PreserveSig]
            int SetBalance([In] int value);
            [PreserveSig]
            int GetBalance(out int value);
        }
    }
}
