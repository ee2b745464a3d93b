/*
 * Writes MP3 data by appending each buffer at the end of the output stream. It can also write,
 * replace or remove an ID3v1 tag at the stream's tail. ReadBlock and FindFirstFrame read back
 * through the stream and use Mp3Reader to find the first valid frame header.
 */
#region Using Directives

using System;
using System.ComponentModel;
using System.IO;
using System.Text;

using Strings;

#endregion

namespace Dalretro.Audio {
    // Writes MP3 data 
    [CLSCompliant(true)]
    [Description("Writes MP3 data to the stream.")]
    public class Mp3Writer : AudioWriter {
        public Mp3Writer(Stream output) : base(output) {
        }

        /// <summary>
        /// An empty buffer returns before any seek.
        /// </summary>
        public override void WriteData(byte[] buffer) {
            int count = buffer.Length;

            if (count == 0) return;

            base.Seek(0, SeekOrigin.End);
            base.Write(buffer);
        }

        /// <summary>
        /// Delegates to the two-argument overload.
        /// </summary>
        public override long WriteData(byte[] buffer, long position, WriteMode mode) {
            return WriteData(buffer, position);
        }

        /// <summary>
        /// Always appends at the end and returns OutStream.Position, which after the write is the
        /// new stream length.
        /// </summary>
        public override long WriteData(byte[] buffer, long position) {
            base.Seek(0, SeekOrigin.End);
            base.Write(buffer);
            return OutStream.Position;
        }

        /// <summary>
        /// Loops until count bytes have arrived or Read returns 0, then trims the array to what was
        /// read. Asking for 10 bytes with 6 left gives a 6-byte array; a negative count throws.
        /// </summary>
        private byte[] ReadBlock(int count) {
            if (count < 0) {
                throw new ArgumentOutOfRangeException(StringTable.Text290());
            }

            byte[] result = new byte[count];
            int offset = 0;

            do {
                int read = OutStream.Read(result, offset, count);

                if (read == 0) {
                    break;
                }

                offset += read;
                count -= read;
            } while (count > 0);

            if (offset != result.Length) {
                byte[] copy = new byte[offset];

                Buffer.BlockCopy(result, 0, copy, 0, offset);

                result = copy;
            }

            return result;
        }

        /// <summary>
        /// Scans blocks of count bytes from offset and returns the match position relative to
        /// offset, or -1 once a block holds fewer than 4 bytes. A match needs
        /// Mp3Reader.ReadFrameFormat to give a non-zero format. Each later block starts 3 bytes
        /// back so a 4-byte header split across blocks is still seen. With count 100, the first
        /// block covers bytes 0 to 99 and checks 0 to 96, scanned becomes 97, and the next block
        /// starts at 97.
        /// </summary>
        private int FindFirstFrame(int count, int offset) {
            BaseStream.Seek(offset, SeekOrigin.Begin);

            int scanned = 0;

            while (true) {
                if (scanned > 0) {
                    BaseStream.Seek(-3, SeekOrigin.Current);
                }

                byte[] buffer = ReadBlock(count);

                if (buffer.Length < 4) return -1;

                for (int i = 0; i < buffer.Length - 3; i++) {
                    if (Mp3Reader.IsFrameHeader(buffer, i)) {
                        IntPtr format = Mp3Reader.ReadFrameFormat(buffer, i);

                        if (format != IntPtr.Zero) {
                            return scanned + i;
                        }
                    }
                }

                scanned += buffer.Length - 3;
            }
        }

        /// <summary>
        /// The ID3v1 tag is the last 128 bytes. An existing tag is overwritten in place, or removed
        /// when id3 is null; otherwise the new tag is appended. A stream shorter than a tag has
        /// none.
        /// </summary>
        private static void WriteTag(BinaryWriter writer, ID3v1 id3) {
            byte[] tag = new byte[128];
            string tagId = null;

            // The tag id is read only when the stream can hold a whole tag.
            if (writer.BaseStream.Length >= 128) {
                writer.BaseStream.Position = writer.BaseStream.Length - 128;

                tag[0] = (byte) writer.BaseStream.ReadByte();
                tag[1] = (byte) writer.BaseStream.ReadByte();
                tag[2] = (byte) writer.BaseStream.ReadByte();

                tagId = Encoding.ASCII.GetString(tag, 0, 3);
            }

            if (tagId == StringTable.Text184()) {
                // Steps back over the 3 id bytes just read, so the write overwrites the tag in
                // place.
                writer.BaseStream.Position -= 3;

                if (id3 == null) {
                    writer.BaseStream.SetLength(writer.BaseStream.Position);
                    return;
                }
            } else {
                if (id3 == null) {
                    return;
                }

                // A new tag needs its 3-byte id written before the fields.
                Buffer.BlockCopy(Encoding.ASCII.GetBytes(StringTable.Text184()), 0, tag, 0, 3);

                writer.BaseStream.Position = writer.BaseStream.Length;
            }

            // Field layout: title 3 to 32, artist 33 to 62, album 63 to 92, year 93 to 96, comment
            // 97 to 126, genre 127. The rest of the fresh buffer is zeros, so shorter fields are
            // zero-padded.
            CopyField(id3.Title, tag, 3, 30);
            CopyField(id3.Artist, tag, 33, 30);
            CopyField(id3.Album, tag, 63, 30);
            CopyField(id3.Year, tag, 93, 4);
            CopyField(id3.Comment, tag, 97, 30);
            tag[127] = id3.Genre;

            writer.Write(tag);
        }

        /// <summary>
        /// Copies at most length bytes, so a 35-character title keeps its first 30. ASCII gives one
        /// byte per character, which lets text.Length serve as the byte count; null becomes
        /// StringTable.Text0().
        /// </summary>
        private static void CopyField(string text, byte[] tag, int offset, int length) {
            if (text == null) {
                text = StringTable.Text0();
            }

            Buffer.BlockCopy(Encoding.ASCII.GetBytes(text), 0, tag, offset, text.Length > length ? length : text.Length);
        }

        /// <summary>
        /// The writer passes itself as the BinaryWriter that WriteTag uses.
        /// </summary>
        internal void WriteId3v1(ID3v1 id3) {
            WriteTag(this, id3);
        }
    }
}
