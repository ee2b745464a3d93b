/*
 * Reads and writes the big-endian chunk framing of CAF and AIFF audio files on top of BinaryReader
 * and BinaryWriter. A four-character id becomes a uint by marshaling its ASCII bytes, so it
 * compares directly with a raw ReadUInt32. Sizes and numeric fields pass through the ReverseBytes
 * overloads in both directions. ReadChunk32, ReadChunk64 and ReadFverChunk expect their id at the
 * current position, while SeekChunk scans forward for it. The nested structs marshal fixed-size
 * headers from bytes and then swap their numeric fields.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;


namespace Dalretro.Audio
{
    internal static class CafUtil
    {
        #region CAF
        public const string cafDesc = "desc";
        public const string cafLpcm = "lpcm";
        public const string cafData = "data";
        #endregion

        #region AIFF
        public const string aiffCOMM = "COMM";
        public const string aiffSSND = "SSND";
        public const string aiffFORM = "FORM";
        public const string aiffAIFF = "AIFF";
        public const string aiffAIFC = "AIFC";
        public const string aiffFVER = "FVER";
        public const string aiffNONE = "NONE";
        public const string aiffUlaw = "ulaw";
        public const string aiffAlaw = "alaw";
        /// <summary>
        /// Each entry pairs an AIFF-C compression id with its display text; AiffFormats maps codes
        /// 1, 6 and 7 onto these entries in this order.
        /// </summary>
        private static readonly string[][] formats = new string[][] { 
            new string[] { aiffNONE , "not compressed"},
            new string[] { aiffAlaw, "ALaw 2:1" },
            new string[] { aiffUlaw, "µLaw 2:1" }
        };
        public const string aiffNONEdesc = "not compressed";
        public const string aiffUlawDesc = "µLaw 2:1";
        public const string aiffAlawDesc = "ALaw 2:1";
        public static Dictionary<Int32, string[]> dict;
        public static Dictionary<Int32, string[]> AiffFormats
        {
            get
            {
                // Built on the first read and kept in the public dict field, so later reads return
                // the same instance.
                if (null == dict)
                {
                    dict = new Dictionary<int, string[]>();
                    dict.Add(1, formats[0]);
                    dict.Add(6, formats[1]);
                    dict.Add(7, formats[2]);
                }
                return dict;
            }

        }
        /// <summary>
        /// Writes only the id's ASCII bytes, with no size after it, unlike WriteChunk32 and
        /// WriteChunk64.
        /// </summary>
        public static void WriteChunk(BinaryWriter bw, string fourcc)
        {
            byte[] arr = Encoding.ASCII.GetBytes(fourcc);
            bw.Write(arr);
        }
        /// <summary>
        /// Writes the id followed by a big-endian 32-bit size, so size 4 becomes the bytes 00 00 00
        /// 04.
        /// </summary>
        public static void WriteChunk32(BinaryWriter bw, string fourcc, uint size)
        {
            byte[] arr = Encoding.ASCII.GetBytes(fourcc);
            bw.Write(arr);
            WriteDataSize(bw, size);
        }
        public static void WriteChunk64(BinaryWriter bw, string fourcc, ulong size)
        {
            byte[] arr = Encoding.ASCII.GetBytes(fourcc);
            bw.Write(arr);
            WriteDataSize(bw, size);
        }
        private static void WriteDataSize(BinaryWriter bw, uint size)
        {
            // BinaryWriter writes little-endian, so swapping first puts the most significant byte
            // into the file first.
            uint reversed = ReverseBytes(size);
            bw.Write(reversed);
        }
        private static void WriteDataSize(BinaryWriter bw, ulong size)
        {
            ulong reversed = ReverseBytes(size);
            bw.Write(reversed);
        }

        /// <summary>
        /// Requires the id at the current position and throws if the four bytes there differ. On
        /// success the reader stands after the 64-bit big-endian size that is returned.
        /// </summary>
        public static ulong ReadChunk64(BinaryReader br, string fourcc)
        {
            if (false == CheckChunk(br, fourcc))
            {
                throw new Exception();
            }
            return ReverseBytes(br.ReadUInt64());
        }
        private static bool CheckChunk(BinaryReader br, string fourcc)
        {
            uint fourccBytes = FourccBytes(fourcc);
            // FourccBytes and ReadUInt32 interpret the same four ASCII bytes as a machine uint, so
            // equality is a byte-for-byte match of the id. The four bytes are consumed even on a
            // mismatch.
            if (br.ReadUInt32() != fourccBytes)
            {
                return false;
            }
            return true;
        }
        public static uint ReadChunk32(BinaryReader br, string fourcc)
        {
            if (false == CheckChunk(br, fourcc))
            {
                // Неверный заголовок
                throw new Exception();
            }
            return ReverseBytes(br.ReadUInt32());
        }
        #endregion

        public static UInt32 ToUInt32(byte[] arr)
        {
            // Copies the first four bytes of arr through unmanaged memory. arr needs at least four
            // bytes or Marshal.Copy throws, and any further bytes are ignored.
            uint num = 0;
            int offset = Marshal.SizeOf(num);
            IntPtr ptr = Marshal.AllocHGlobal(offset);
            Marshal.Copy(arr, 0, ptr, offset);
            num = (uint)Marshal.PtrToStructure(ptr, num.GetType());
            Marshal.FreeHGlobal(ptr);
            return num;
        }
        public static double ToDouble(byte[] arr)
        {
            double num = 0;
            int offset = Marshal.SizeOf(num);
            IntPtr ptr = Marshal.AllocHGlobal(offset);
            Marshal.Copy(arr, 0, ptr, offset);
            num = (double)Marshal.PtrToStructure(ptr, num.GetType());
            Marshal.FreeHGlobal(ptr);
            return num;
        }
        public static byte[] ToArray(object obj)
        {
            int len = Marshal.SizeOf(obj);
            byte[] arr = new byte[len];
            IntPtr ptr = Marshal.AllocHGlobal(len);
            Marshal.StructureToPtr(obj, ptr, true);
            Marshal.Copy(ptr, arr, 0, len);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
        #region Обратный порядок байт
        /// <summary>
        /// This overload swaps the two 4-bit halves of the byte, so 0x12 becomes 0x21; ReverseData8
        /// applies it to every byte of an array.
        /// </summary>
        public static byte ReverseBytes(byte value)
        {
            return (byte)((value & 0x0F) << 4 | (value & 0xF0) >> 4);
        }
        public static ushort ReverseBytes(ushort value)
        {
            return (ushort)((value & 0xFF) << 8 | (value & 0xFF00) >> 8);
        }
        public static uint ReverseBytes(uint value)
        {
            return (value & 0x000000FF) << 24 | (value & 0x0000FF00) << 8 |
                (value & 0x00FF0000) >> 8 | (value & 0xFF000000) >> 24;
        }
        public static ulong ReverseBytes(ulong value)
        {
            return (value & 0x00000000000000FF) << 56 | (value & 0x000000000000FF00) << 40 |
                (value & 0x0000000000FF0000) << 24 | (value & 0x00000000FF000000) << 8 |
                (value & 0x000000FF00000000) >> 8 | (value & 0x0000FF0000000000) >> 24 |
                (value & 0x00FF000000000000) >> 40 | (value & 0xFF00000000000000) >> 56;
        }
        /// <summary>
        /// The double's eight bytes are marshaled out, reversed and read back, since there are no
        /// shift operators on double.
        /// </summary>
        public static double ReverseBytes(double value)
        {
            byte [] arr = ToArray(value);
            Array.Reverse(arr);
            return ToDouble(arr);
        }
        #endregion
        public static uint FourccBytes(string fourcc)
        {
            return ToUInt32(Encoding.ASCII.GetBytes(fourcc));
        }

        /// <summary>
        /// Each pass first steps back two bytes, when at least two lie behind, and then reads four.
        /// The window therefore advances two bytes per pass, starting two bytes before the entry
        /// position, so only ids at an even distance from that point are found. On a match the
        /// reader stands just after the id; reaching the end returns false.
        /// </summary>
        public static bool SeekChunk(BinaryReader br, string header)
        {
            uint hLng = ToUInt32(Encoding.ASCII.GetBytes(header));
            uint rLng = 0;
            do
            {
                try
                {
                    if (br.BaseStream.Position >= 2)
                    {
                        br.BaseStream.Seek(-2, SeekOrigin.Current);
                    }
                    rLng = br.ReadUInt32();
                }
                catch (EndOfStreamException)
                {
                    return false;
                }
            } while (hLng != rLng);
            return true;
        }
        /// <summary>
        /// Like SeekChunk, then skips the chunk's 32-bit size, so the reader stands at the chunk's
        /// content.
        /// </summary>
        public static bool SeekChunkData(BinaryReader br, string header)
        {
            if (!SeekChunk(br, header))
            {
                return false;
            }
            br.ReadUInt32();
            return true;
        }
        #region Изменение байт в массиве

        /// <summary>
        /// Swaps each byte pair in place, switching 16-bit samples between byte orders. An odd
        /// trailing byte is left alone, so {1,2,3} becomes {2,1,3}.
        /// </summary>
        public static void ReverseData16(byte[] data)
        {
            byte tmp = 0;
            for (int i = 0; i < data.Length / 2; i++)
            {
                int ii1 = i * 2;
                int ii2 = i * 2 + 1;
                tmp = data[ii1];
                data[ii1] = data[ii2];
                data[ii2] = tmp;
            }
        }
        public static void ReverseData8(byte[] data)
        {
            for (int i = 0; i < data.Length; i++)
            {
                byte value = data[i];
                data[i] = ReverseBytes(value);
            }
        }
        #endregion

        #region SANE
        /// <summary>
        /// Builds a 10-byte extended value: the sign and exponent go in bytes 0-1 with bias 16383,
        /// then a mantissa whose top bit is the explicit leading one; bytes 6-9 stay zero. For
        /// 44100 the loop stops at bit 15, num shifts left by 16 to AC 44 00 00, and byte 1 gets 29
        /// - 15 = 14, giving 40 0E.
        /// </summary>
        internal static byte[] UIntToExtended(uint num)
        {
            byte[] arr = new byte[10];

            uint word = 1 << 30;
            // 0 and 1 both get exponent 3FFF and a mantissa holding just the leading one, so both
            // are written as the same value.
            if (num <= 1)
            {
                arr[0] = 0x3F;
                arr[1] = 0xFF;
                arr[2] = 0x80;
                return arr;
            }
            arr[0] = 0x40;
            // From 2^30 up, only the exponent byte 0x1D is set and the mantissa bytes stay zero.
            if (num >= word)
            {
                arr[1] = 0x1D;
                return arr;
            }
            int bit;
            // bit counts the steps down from bit 30 to the highest set bit of num. Here num is at
            // least 2 and below 2^30, so the loop always breaks by bit 29.
            for (bit = 0; bit <= 32; bit++)
            {
                if ((num & word) == word)
                {
                    break;
                }
                word = word >> 1;
            }
            // Shifting by bit + 1 moves the highest set bit to bit 31, where it becomes the
            // mantissa's explicit leading one.
            num = num << (bit + 1);
            arr[1] = (byte)(29 - bit);
            arr[2] = (byte)((num >> 24) & 0xFF);
            arr[3] = (byte)((num >> 16) & 0xFF);
            arr[4] = (byte)((num >> 8) & 0xFF);
            arr[5] = (byte)((num >> 0) & 0xFF);
            return arr;
        }
        /// <summary>
        /// Decodes values below 2^30. A set sign bit gives 0, a first byte up to 0x3F gives 1, and
        /// larger exponents return fixed values. Otherwise the top 31 mantissa bits are shifted
        /// right by 29 minus byte 1, so 40 0E AC 44 00 00 gives 1445068800 &gt;&gt; 15 = 44100.
        /// </summary>
        public static int ExtendedToInt(byte[] bytes)
        {
            if((bytes[0] & 128)==128)
            {
                return 0;
            }
            if(bytes[0] <= 0x3F)
            {
                return 1;
            }
            if(bytes[0] > 0x40)
            {
                return 67108864;
            }
            if(bytes[0] == 0x40 && bytes[1] > 28)
            {
                return 800000000;
            }

            return ((bytes[2] << 23) | (bytes[3] << 15) |  (bytes[4] << 7) | bytes[5]>>1 ) >> (29-bytes[1]);
        }

        #endregion
        private static UInt16 ReadBigU16(BinaryReader br)
        {
            UInt16 u = (ushort)((br.ReadByte() << 8) + br.ReadByte()); 
            return u;
        }
        /// <summary>
        /// Requires FVER at the current position, a big-endian size of exactly 4 and one fixed
        /// big-endian version value. Any mismatch returns false instead of throwing.
        /// </summary>
        public static bool ReadFverChunk(BinaryReader br)
        {
            //FORM (полный размер) FVER (версия) 
            uint size;
            uint version;
            // 'FVER':
            if (false == CheckChunk(br, aiffFVER))
            {
                return false;
            }
            size = ReadBigU32(br);
            if (4 != size)
            {
                return false;
            }
            version = ReadBigU32(br);
            if (0xA2805140 != version)
            {
                return false;
            }
            return true;
        }
        private static UInt32 ReadBigU32(BinaryReader br)
        {
            // C# evaluates operands left to right, so the first byte read becomes the most
            // significant: 00 00 00 04 yields 4.
            return (uint)(
                    (br.ReadByte() << 24) +
                    (br.ReadByte() << 16) +
                    (br.ReadByte() << 8) +
                    br.ReadByte()
                    );
        }







        /// <summary>
        /// Writes the same twelve bytes that ReadFverChunk accepts; the id from FourccBytes passes
        /// through the little-endian writer back in ASCII order.
        /// </summary>
        internal static void WriteFverChunk(System.IO.BinaryWriter bw)
        {
                // 'FVER':
                bw.Write(FourccBytes(aiffFVER));

                uint size = 4;
                bw.Write(ReverseBytes(size));
                
                uint version = 0xA2805140;
                bw.Write(ReverseBytes(version));
        }

        /// <summary>
        /// Pack = 2 keeps numSampleFrames at offset 10, right after the 2-byte numChannels, instead
        /// of padding it to 12. The marshaled layout is then 26 bytes, with sampleRate at offset
        /// 16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct Comm
        {
            public uint chunkID;
            public uint chunkSize;
            public ushort numChannels;
            public uint numSampleFrames;
            public ushort sampleSize;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 10)]
            public byte[] sampleRate;
        }




        #region Caff

        public struct CAFFileHeader
        {
            public static int SizeOfCAFFileHeader = Marshal.SizeOf(typeof(CAFFileHeader)); // Размер 8
            public UInt32 mFileType;
            public UInt16 mFileVersion;
            public UInt16 mFileFlags;

            /// <summary>
            /// Reads eight bytes and swaps version and flags. The id stays in raw order, so it
            /// remains comparable with FourccBytes.
            /// </summary>
            public static CAFFileHeader Read(BinaryReader br)
            {
                int len = SizeOfCAFFileHeader; // Размер 8
                byte[] arr = br.ReadBytes(len);
                return fromBytes(arr).CreateReversed();
            }
            /// <summary>
            /// Builds a header with version 1 and flags 0 and returns the swapped bytes ready to
            /// write. The id, marshaled from its ASCII bytes, comes out in ASCII order.
            /// </summary>
            public static byte[] CreateBytes()
            {
                CAFFileHeader fh;
                fh = new CAFFileHeader();
                UInt32 fourc = ToUInt32(Encoding.ASCII.GetBytes("caff"));
                fh.mFileType = fourc;
                fh.mFileVersion = 1;
                return ToArray(fh.CreateReversed());
            }

            public CAFFileHeader CreateReversed()
            {
                // MemberwiseClone copies the boxed struct, so the swap works on a copy and this
                // value is unchanged.
                CAFFileHeader rfh = (CAFFileHeader)MemberwiseClone();
                rfh.mFileVersion = ReverseBytes(this.mFileVersion);
                rfh.mFileFlags = ReverseBytes(this.mFileFlags);
                return rfh;
            }

            /// <summary>
            /// arr needs at least eight bytes. A shorter array, as ReadBytes returns at end of
            /// stream, makes Marshal.Copy throw.
            /// </summary>
            public static CAFFileHeader fromBytes(byte[] arr)
            {
                CAFFileHeader hdr;
                hdr = new CAFFileHeader();
                int offset = Marshal.SizeOf(hdr); // Размер 8
                IntPtr ptr = Marshal.AllocHGlobal(offset);
                Marshal.Copy(arr, 0, ptr, offset);
                hdr = (CAFFileHeader)Marshal.PtrToStructure(ptr, hdr.GetType());
                Marshal.FreeHGlobal(ptr);
                return hdr;
            }
        }
        public struct CAFAudioFormat
        {
            public static int SizeOfCAFAudioFormat = Marshal.SizeOf(typeof(CAFAudioFormat));  // Размер 32
            public Double mSampleRate;
            public UInt32 mFormatID;
            public UInt32 mFormatFlags;
            public UInt32 mBytesPerPacket;
            public UInt32 mFramesPerPacket;
            public UInt32 mChannelsPerFrame;
            public UInt32 mBitsPerChannel;

            public static CAFAudioFormat Read(BinaryReader br)
            {
                int len = SizeOfCAFAudioFormat;
                byte[] arr = br.ReadBytes(len);
                return fromBytes(arr).CreateReversed();
            }
            /// <summary>
            /// CreateReversed leaves mFormatID unswapped, so it compares directly with FourccBytes,
            /// as in CheckFormat(cafLpcm).
            /// </summary>
            public bool CheckFormat(string fourcc)
            {
                uint fourccBytes = FourccBytes(fourcc);
                return mFormatID == fourccBytes;
            }

            public CAFAudioFormat CreateReversed()
            {
                CAFAudioFormat rfh = (CAFAudioFormat)MemberwiseClone();
                rfh.mSampleRate = ReverseBytes(this.mSampleRate);
                rfh.mFormatFlags = ReverseBytes(this.mFormatFlags);
                rfh.mBytesPerPacket = ReverseBytes(this.mBytesPerPacket);
                rfh.mFramesPerPacket = ReverseBytes(this.mFramesPerPacket);
                rfh.mChannelsPerFrame = ReverseBytes(this.mChannelsPerFrame);
                rfh.mBitsPerChannel = ReverseBytes(this.mBitsPerChannel);
                return rfh;
            }

            /// <summary>
            /// As with the file header, arr must hold all 32 bytes or Marshal.Copy throws.
            /// </summary>
            public static CAFAudioFormat fromBytes(byte[] arr)
            {
                CAFAudioFormat hdr;
                hdr = new CAFAudioFormat();
                int offset = Marshal.SizeOf(hdr);  // Размер 32
                IntPtr ptr = Marshal.AllocHGlobal(offset);
                Marshal.Copy(arr, 0, ptr, offset);
                hdr = (CAFAudioFormat)Marshal.PtrToStructure(ptr, hdr.GetType());
                Marshal.FreeHGlobal(ptr);
                return hdr;
            }
        }
        #endregion
    }
}
