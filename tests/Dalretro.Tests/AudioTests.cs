/*
 * Tests for the Dalretro.Audio readers, writers and converters, run mostly against in-memory
 * streams. Small helpers build a 16-bit sine tone, read big-endian words and lay out fixed-size
 * MPEG frame headers. The tests write a container, read it back or patch its bytes in between, and
 * check header sizes, format fields, durations and the sample byte order that comes out. Several
 * tests run the external sox program, either through Sox.Convert or through
 * AudioCompressionManager.ConvertBySox, and one compares the decoded output with what sox itself
 * produces. Shared static state is limited to readonly format handles and G.711 tables, which no
 * test changes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Dalretro.Audio;
using Strings;
using Xunit;
using static Dalretro.Tests.Helpers;

namespace Dalretro.Tests
{
	public class AudioTests
	{
		/// <summary>
		/// Mono, 16-bit, 8000 Hz PCM handle used by most tests. At 2 bytes a sample, one second is
		/// 16000 bytes, which is where the 16000-byte and 1000 ms figures below come from.
		/// </summary>
		static readonly IntPtr Pcm16 = AudioCompressionManager.GetPcmFormat(1, 16, 8000);

		/// <summary>
		/// Returns samples * 2 bytes of little-endian 16-bit mono PCM. For example, Tone(8000) is
		/// exactly one second of Pcm16 data and Tone(100) is 200 bytes.
		/// </summary>
		static byte[] Tone(int samples)
		{
			byte[] b = new byte[samples * 2];
			for (int i = 0; i < samples; i++)
			{
				// A step of 0.1 radian per sample with amplitude 10000 stays well inside the short
				// range, so the cast never wraps.
				short v = (short)(10000 * Math.Sin(i * 0.1));
				// Low byte first, then high byte, giving the little-endian order that raw and wave
				// PCM use and that Samples reads back.
				b[2 * i] = (byte)v;
				b[2 * i + 1] = (byte)(v >> 8);
			}
			return b;
		}

		/// <summary>
		/// Reads the big-endian byte order of CAF and AIFF headers. For example, bytes 00 00 3E 84
		/// give 16004.
		/// </summary>
		static uint BigEndian32(byte[] b, int at)
		{
			return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);
		}

		/// <summary>MPEG-1 layer III frames at 128 kbit/s, 44100 Hz, stereo: 417 bytes each.</summary>
		static byte[] Frames(int count)
		{
			// Only the 4 header bytes of each 417-byte frame are set; the rest of each frame stays
			// zero.
			byte[] frames = new byte[417 * count];
			for (int f = 0; f < count; f++)
			{
				frames[417 * f] = 0xFF;
				frames[417 * f + 1] = 0xFB;
				frames[417 * f + 2] = 0x90;
				frames[417 * f + 3] = 0x64;
			}
			return frames;
		}

		[Fact]
		public void AboutBoxAndAboutFormOpenAndClose()
		{
			// Activator.CreateInstance with nonPublic true also accepts a non-public parameterless
			// constructor. Closing a form shown modelessly disposes it, which the IsDisposed check
			// relies on.
			Type aboutBox = typeof(AudioCompressionManager).Assembly.GetType("Dalretro.Audio.AboutBox");
			foreach (Form form in new[] { (Form)Activator.CreateInstance(aboutBox, true), new About.AboutForm() })
			{
				form.Show();
				Assert.True(form.Visible);
				form.Close();
				Assert.True(form.IsDisposed);
			}
		}

		[Fact]
		public void CafWriterAndReaderRoundTripSixteenBitPcm()
		{
			MemoryStream file = new MemoryStream();
			// 8000 samples make 16000 data bytes.
			new CafWriter(file, Pcm16).WriteData(Tone(8000));
			byte[] bytes = file.ToArray();
			// The data chunk's size counts its 4-byte edit count.
			Assert.Equal(16004u, BigEndian32(bytes, bytes.Length - 16000 - 8));

			// The expected values are format tag 1 (PCM), 1 channel, 8000 Hz and 16 bits. The
			// duration is 16000 bytes at 16000 bytes a second, or 1000 ms.
			CafReader reader = new CafReader(new MemoryStream(bytes));
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(reader.ReadFormat());
			Assert.Equal(new[] { 1, 1, 8000, 16 }, new[] { (int)wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.wBitsPerSample });
			Assert.Equal(16000, reader.GetLengthInBytes());
			Assert.Equal(1000, reader.GetDurationInMS());
			Assert.Equal(Tone(8000), reader.ReadData());
			// ReadDataInBytes takes a byte offset and a byte count, so this is bytes 8000 to
			// 11999, which is samples 4000 to 5999.
			Assert.Equal(Tone(8000).Skip(8000).Take(4000), reader.ReadDataInBytes(8000, 4000));

			// Big-endian 24-bit samples (format flags 0, 24 bits per channel) are swapped a sample at a time.
			MemoryStream wide = new MemoryStream();
			// Two 3-byte samples.
			new CafWriter(wide, Pcm16).WriteData(new byte[] { 0x12, 0x34, 0x56, 0xAB, 0xCD, 0xEF });
			bytes = wide.ToArray();
			// The file header is 8 bytes and the desc chunk header 12, so the description starts
			// at offset 20. Byte 35 is the last byte of the format flags (offsets 32 to 35) and
			// byte 51 the last byte of bits per channel (offsets 48 to 51).
			bytes[35] = 0;
			bytes[51] = 24;
			reader = new CafReader(new MemoryStream(bytes));
			Assert.Equal(24, AudioCompressionManager.GetWaveFormat(reader.ReadFormat()).wBitsPerSample);
			// Each 3-byte group is reversed on its own: 12 34 56 becomes 56 34 12.
			Assert.Equal(new byte[] { 0x56, 0x34, 0x12, 0xEF, 0xCD, 0xAB }, reader.ReadData());
		}

		[Theory]
		[InlineData(8)]
		[InlineData(16)]
		public void AiffWriterWritesAifcPcmWithItsSizes(short bits)
		{
			MemoryStream file = new MemoryStream();
			AiffWriter writer = new AiffWriter(file, AudioCompressionManager.GetPcmFormat(2, bits, 22050));
			// 500 samples give 1000 bytes. As stereo, that is 250 frames at 16 bits and 500 frames
			// at 8 bits.
			byte[] data = Tone(500);
			// A copy is written so that data keeps its generated bytes for the comparison, even if
			// the writer changes the buffer it is given.
			writer.WriteData((byte[])data.Clone());
			byte[] bytes = file.ToArray();
			// The outer size counts every byte after its own 8-byte id and size.
			Assert.Equal((uint)bytes.Length - 8, BigEndian32(bytes, 4));
			// The form type at offset 8 must equal the id from StringTable.Text286, which the Aifc
			// helper also writes as its form type.
			Assert.Equal(StringTable.Text286(), Encoding.ASCII.GetString(bytes, 8, 4));
			byte[] tail = bytes.Skip(bytes.Length - data.Length).ToArray();
			// AIFF holds 16-bit samples big-endian, so the tail is swapped back before comparing.
			// 8-bit bytes are compared as written.
			if (bits == 16)
				CafUtil.ReverseData16(tail);
			Assert.Equal(data, tail);
			// The offset skips the 12-byte form header, a 12-byte chunk ahead of the common chunk,
			// and that chunk's 8-byte header. The +1 is the low byte of the 2-byte channel count.
			Assert.Equal(2, bytes[12 + 12 + 8 + 1]);
			// The frame count follows the 2-byte channel count: 1000 / 4 = 250 at 16 bits and 1000
			// / 2 = 500 at 8 bits.
			Assert.Equal((uint)(data.Length / (bits / 8 * 2)), BigEndian32(bytes, 12 + 12 + 8 + 2));
			// The sound data chunk's size counts its offset and block size fields.
			Assert.Equal((uint)data.Length + 8, BigEndian32(bytes, bytes.Length - data.Length - 12));
		}

		[Fact]
		public void AiffReaderReadsPcmAiffFormatAndSwapsSamples()
		{
			MemoryStream file = new MemoryStream();
			BinaryWriter w = new BinaryWriter(file);
			byte[] data = Tone(100);
			byte[] swapped = (byte[])data.Clone();
			CafUtil.ReverseData16(swapped);
			// Form size: 4 for the form type, 26 for the common chunk (8 + 18), 16 for the sound
			// chunk header plus its offset and block size, the data, and 12 for the trailing chunk
			// (8 + 4).
			CafUtil.WriteChunk32(w, StringTable.Text284(), (uint)(4 + 26 + 16 + data.Length + 12));
			CafUtil.WriteChunk(w, StringTable.Text285());
			// 18 bytes: 2 for channels, 4 for frames, 2 for bits and 10 for the extended-precision
			// rate.
			CafUtil.WriteChunk32(w, StringTable.Text287(), 18);
			w.Write(CafUtil.ReverseBytes((ushort)1));
			// 100 mono 16-bit frames match the 200 bytes of Tone(100).
			w.Write(CafUtil.ReverseBytes(100u));
			w.Write(CafUtil.ReverseBytes((ushort)16));
			w.Write(CafUtil.UIntToExtended(8000));
			CafUtil.WriteChunk32(w, StringTable.Text283(), (uint)(8 + data.Length));
			// The offset and block size fields, both zero.
			w.Write(0L);
			w.Write(swapped);
			// Another chunk follows the sound data.
			CafUtil.WriteChunk32(w, StringTable.Text287(), 4);
			// The trailing bytes sit outside the declared sound size, so ReadData must stop at
			// that size and not at the end of the stream.
			w.Write(-1);

			AiffReader reader = new AiffReader(new MemoryStream(file.ToArray()));
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(reader.ReadFormat());
			Assert.Equal(new[] { 1, 1, 8000, 16 }, new[] { (int)wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.wBitsPerSample });
			Assert.Equal(data.Length, reader.GetLengthInBytes());
			Assert.Equal(data, reader.ReadData());
		}

		[Fact]
		public void Mp3ReaderFindsTheFirstFrameWithOrWithoutAnId3v2Tag()
		{
			// An ID3v2 header is 10 bytes. Its last size byte of 20 gives 20 tag bytes after it,
			// 30 in all.
			byte[] id3v2 = new byte[30];
			Encoding.ASCII.GetBytes("ID3").CopyTo(id3v2, 0);
			id3v2[3] = 3;
			id3v2[9] = 20;
			// The prefixes are: none, a 30-byte ID3v2 tag, junk holding a lone 0xFF, and 600 zero
			// bytes. Each must be skipped to reach the first frame.
			foreach (byte[] prefix in new[] { new byte[0], id3v2, new byte[] { 0x00, 0xFF, 0x00 }, new byte[600] })
			{
				Mp3Reader reader = new Mp3Reader(new MemoryStream(prefix.Concat(Frames(10)).ToArray()));
				WaveFormat wf = AudioCompressionManager.GetWaveFormat(reader.ReadFormat());
				// 0x55 is the MPEG Layer-3 wave tag, and 128 kbit/s is 16000 bytes a second.
				Assert.Equal(new[] { 0x55, 2, 44100, 16000 }, new[] { (int)wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.nAvgBytesPerSec });
				Assert.Equal(4170, reader.GetLengthInBytes());
				// 10 frames of 417 bytes make 4170 bytes; 4170 * 1000 / 16000 = 260.6, truncated
				// to 260.
				Assert.Equal(260, reader.GetDurationInMS());
				Assert.Equal(Frames(10), reader.ReadData());
			}

			// The first frame plus the first 3 bytes of the second, which are enough for the
			// second frame's header to be checked.
			byte[] noNextFrame = Frames(2).Take(420).ToArray();
			Assert.True(Mp3Reader.IsFrameHeader(noNextFrame, 0));
			Assert.NotEqual(IntPtr.Zero, Mp3Reader.ReadFrameFormat(noNextFrame, 0));
			// Clearing the second frame's first byte makes ReadFrameFormat reject the first frame,
			// because no frame header follows it at its length.
			noNextFrame[417] = 0;
			Assert.Equal(IntPtr.Zero, Mp3Reader.ReadFrameFormat(noNextFrame, 0));
			// Differs from the valid header only in the third byte, and is rejected.
			Assert.False(Mp3Reader.IsFrameHeader(new byte[] { 0xFF, 0xFB, 0xF0, 0x64 }, 0));

			// The second frame has none after it; the next one is found in a later 1000-byte chunk.
			byte[] gap = Frames(2).Concat(new byte[1253 - 834]).Concat(Frames(2)).ToArray();
			// The result is exactly the first two frames, without the zero gap.
			Assert.Equal(Frames(2), new Mp3Reader(new MemoryStream(gap)).ReadDataInBytes(1));
		}

		[Fact]
		public void Mp3ReaderMakesAWaveWithItsSizes()
		{
			MemoryStream wave = new MemoryStream();
			new Mp3Reader(new MemoryStream(Frames(10))).MakeWave(wave);
			byte[] bytes = wave.ToArray();
			// The RIFF size (data, 30-byte MPEG Layer-3 format and 20 header bytes) and the data size.
			Assert.Equal(4170 + 30 + 20, BitConverter.ToInt32(bytes, 4));
			// 30 + 24 covers the 12-byte RIFF header, the 8-byte fmt chunk header, the 30 format
			// bytes and the 4-byte data id. That places the data size at offset 54.
			Assert.Equal(4170, BitConverter.ToInt32(bytes, 30 + 24));
		}

		[Fact]
		public void Mp3WriterAppendsFramesAndTagsWhileTheReaderReadsTheSameStream()
		{
			MemoryStream short_ = new MemoryStream();
			// On an empty stream, the writer output is the tag alone.
			Mp3ReadWriter empty = new Mp3ReadWriter(short_);
			empty.WriteID3v1Tag(new ID3v1 { Title = "title", Genre = 7 });
			byte[] tag = short_.ToArray();
			// An ID3v1 tag is 128 bytes: a 3-byte marker, a 30-byte title at offset 3, and the
			// genre in the last byte.
			Assert.Equal(128, tag.Length);
			Assert.Equal("title", Encoding.ASCII.GetString(tag, 3, 5));
			Assert.Equal(7, tag[127]);

			MemoryStream stream = new MemoryStream();
			// The stream is left positioned at its end, after two frames (834 bytes).
			stream.Write(Frames(2), 0, 834);
			Mp3ReadWriter rw = new Mp3ReadWriter(stream);
			rw.WriteData(Frames(3));
			// The three written frames follow the two already in the stream, making 5 frames in
			// all.
			Assert.Equal(5 * 417, rw.GetLengthInBytes());
			rw.WriteID3v1Tag(new ID3v1 { Artist = "artist" });
			Assert.Equal(5 * 417 + 128, stream.Length);
			// Artist follows the marker and the 30-byte title, at 3 + 30 = 33 bytes into the tag.
			Assert.Equal("artist", Encoding.ASCII.GetString(stream.ToArray(), 5 * 417 + 33, 6));
		}

		[Fact]
		public void RawDataPassesStraightThroughPcmReader()
		{
			MemoryStream raw = new MemoryStream();
			RawWriter writer = new RawWriter(raw);
			// Each call appends, so two 8000-byte writes give 16000 bytes.
			writer.WriteData(Tone(4000));
			writer.WriteData(Tone(4000));
			Assert.Equal(16000, raw.Length);

			RawReader source = new RawReader(new MemoryStream(raw.ToArray()), Pcm16);
			// 100 ms at 16000 bytes a second is 1600 bytes.
			Assert.Equal(1600, source.Milliseconds2Bytes(100));
			// Here the arguments are a byte offset and count: bytes 100 to 149 of the tone.
			Assert.Equal(Tone(8000).Skip(100).Take(50), source.ReadDataInBytes(100, 50));
			PcmReader reader = new PcmReader(source);
			// == compares handles, so the PcmReader over a PCM source returns the very handle it
			// was given.
			Assert.True(Pcm16 == reader.ReadFormat());
			Assert.Equal(raw.ToArray(), reader.ReadData());
			Assert.Equal(1000, reader.GetDurationInMS());
			Assert.Empty(reader.ReadData(1));
			Assert.Equal(16000, new PcmReader(Pcm16, raw.ToArray()).ReadData(0, 1).Length);

			// A position past 2 GB, in a sparse file.
			string big = Path.GetTempFileName();
			try
			{
				using (FileStream file = File.Open(big, FileMode.Open))
				{
					// WriteData with a position returns the stream position after the write, 3 GiB
					// + 4, which is beyond the range of an int.
					Assert.Equal((3L << 30) + 4, new RawWriter(file).WriteData(new byte[] { 1, 2, 3, 4 }, 3L << 30));
					Assert.Equal((3L << 30) + 4, file.Length);
				}
			}
			finally
			{
				File.Delete(big);
			}
		}

		[Fact]
		public void WaveWriterOutputAndTheInfoTag()
		{
			MemoryStream stream = new MemoryStream();
			// WaveWriter takes the format as its byte form, not as a handle.
			WaveWriter writer = new WaveWriter(stream, AudioCompressionManager.FormatBytes(Pcm16));
			writer.WriteData(Tone(100));
			long length = stream.Length;

			WaveReadWriter rw = new WaveReadWriter(stream, AudioCompressionManager.FormatBytes(Pcm16));
			rw.WriteInfoTag(new Dictionary<WaveInfo, string> { { WaveInfo.Artist, "ab" } });
			// LoadInfo sets offset to where the info chunk starts. That position equals the
			// untagged length, so the tag is appended after the data.
			int offset = -1;
			Dictionary<WaveInfo, string> info = AudioCompressionManager.LoadInfo(rw, ref offset);
			Assert.Equal(length, offset);
			Assert.StartsWith("ab", info[WaveInfo.Artist]);
			long tagged = stream.Length;

			// A new tag replaces the old chunk.
			rw.WriteInfoTag(new Dictionary<WaveInfo, string> { { WaveInfo.Artist, "cd" } });
			// "cd" is the same length as "ab", so the file size is unchanged only if the chunk is
			// replaced in place rather than added again.
			Assert.Equal(tagged, stream.Length);
			info = AudioCompressionManager.LoadInfo(rw, ref offset);
			Assert.Equal(length, offset);
			Assert.StartsWith("cd", info[WaveInfo.Artist]);
			// The RIFF size must be updated to the whole length minus its 8-byte header.
			Assert.Equal(stream.Length - 8, BitConverter.ToInt32(stream.ToArray(), 4));
			// A null tag removes the chunk and restores the untagged length.
			rw.WriteInfoTag(null);
			Assert.Equal(length, stream.Length);
		}

		[Fact]
		public void WaveReadWriterOverwritesAndInsertsAtADataPosition()
		{
			// A wave file of 18 format bytes, with the chunk ids the reader compares with.
			byte[] format = AudioCompressionManager.FormatBytes(Pcm16), data = Tone(100), four = { 1, 2, 3, 4 };
			MemoryStream file = new MemoryStream();
			BinaryWriter w = new BinaryWriter(file);
			w.Write(Encoding.ASCII.GetBytes(StringTable.Text158()));
			// RIFF size: 4 for the form type, 8 for the format chunk header and 8 for the data
			// chunk header make 20, plus the format and data bytes.
			w.Write(20 + format.Length + data.Length);
			w.Write(Encoding.ASCII.GetBytes(StringTable.Text274() + StringTable.Text275()));
			w.Write(format.Length);
			w.Write(format);
			w.Write(Encoding.ASCII.GetBytes(StringTable.Text153()));
			w.Write(data.Length);
			w.Write(data);

			WaveReadWriter rw = new WaveReadWriter(file);
			// The position is relative to the data. Overwriting 4 bytes at 10 returns the end
			// position, 14.
			Assert.Equal(14, rw.WriteData(four, 10));
			// Mirrors the overwrite in the expected data.
			four.CopyTo(data, 10);
			Assert.Equal(data, rw.ReadData());
			// Insert shifts the later data up by 4 bytes and returns 24, the end of the inserted
			// bytes.
			Assert.Equal(24, rw.WriteData(four, 20, WriteMode.Insert));
			Assert.Equal(data.Take(20).Concat(four).Concat(data.Skip(20)), rw.ReadData());
		}

		[Fact]
		public void SoundLevelMeterDrawsItsSamplesUnlessOwnerDrawn()
		{
			SoundLevelMeter meter = new SoundLevelMeter();
			meter.Size = new Size(100, 40);
			meter.Data = new short[] { 0, 16000, -16000, 0 };
			// Samples swinging to ±16000 draw a Lime trace more than 10 rows tall.
			Assert.True(Bounds(Paint(meter), Color.Lime).Height > 10);

			meter.Data = null;
			// Null data and a single sample each draw a flat trace one row high.
			Assert.Equal(1, Bounds(Paint(meter), Color.Lime).Height);
			meter.Data = new short[] { 16000 };
			Assert.Equal(1, Bounds(Paint(meter), Color.Lime).Height);
			meter.OwnerDraw = true;
			// With OwnerDraw set, the meter draws no trace of its own.
			Assert.True(Bounds(Paint(meter), Color.Lime).IsEmpty);

			meter.BorderStyle = BorderStyle.FixedSingle;
			Assert.Throws<InvalidEnumArgumentException>(() => meter.BorderStyle = (BorderStyle)42);
		}

		[Fact]
		public void SoxRunsTheRealProgramAndEndsInItsResult()
		{
			// in.wav is not created, so sox fails and its non-zero exit code is carried in the
			// exception. The test needs sox on the path.
			SoxException e = Assert.Throws<SoxException>(() => Sox.Convert("sox", "in.wav", "out.wav"));
			Assert.NotEqual(0, e.Code);

			MemoryStream output = new MemoryStream();
			// "-n" is sox's null input. The synthesized 0.1 s, 440 Hz sine is written to standard
			// output ("-") and captured by the BinaryWriter.
			AudioCompressionManager.ConvertBySox("sox", "-n", "-t wav - synth 0.1 sine 440", true, new BinaryWriter(output));
			Assert.Equal("RIFF", Encoding.ASCII.GetString(output.ToArray(), 0, 4));
		}

		/// <summary>
		/// Reinterprets the bytes as shorts in host byte order. An odd trailing byte is dropped by
		/// the division.
		/// </summary>
		static short[] Samples(byte[] pcm)
		{
			short[] samples = new short[pcm.Length / 2];
			Buffer.BlockCopy(pcm, 0, samples, 0, samples.Length * 2);
			return samples;
		}

		/// <summary>
		/// Takes the first listed format for the tag at mono 8000 Hz. It throws if none is listed.
		/// Tags 6 and 7 are the standard A-law and mu-law wave tags.
		/// </summary>
		static IntPtr Listed(short tag)
		{
			FormatDetails[] formats = AudioCompressionManager.GetFormatList(new WaveFormat { wFormatTag = tag, nChannels = 1, nSamplesPerSec = 8000 });
			return formats[0].FormatHandle;
		}

		static readonly byte[] ALaw = { 0xD5, 0x55, 0xAA, 0x2A }, MuLaw = { 0xFF, 0x80, 0x00, 0xEF };
		static readonly short[] ALawValues = { 8, -8, 32256, -32256 }, MuLawValues = { 0, 32124, -32124, 132 };

		[Fact]
		public void PcmReaderDecodesAVariableRateMp3ToPcmOfItsWholeLength()
		{
			// tone.mp3 must sit in the test output folder.
			Mp3Reader mp3 = new Mp3Reader(File.OpenRead(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tone.mp3")));
			PcmReader reader = new PcmReader(mp3);
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(reader.ReadFormat());
			Assert.Equal(new[] { 1, 1, 22050, 16 }, new[] { (int)wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.wBitsPerSample });
			short[] pcm = Samples(reader.ReadData());
			// 33075 samples is 1.5 s at 22050 Hz. The tolerance is one MPEG frame of 1152 samples
			// either way.
			Assert.InRange(pcm.Length - 33075, -1152, 1152);
			Assert.InRange(pcm.Max(), 14000, 18000);
		}

		[Fact]
		public void PcmReaderGivesTheG711ValuesOfRawALawAndMuLaw()
		{
			Assert.Equal(ALawValues, Samples(new PcmReader(new RawReader(new MemoryStream(ALaw), Listed(6))).ReadData()));
			Assert.Equal(MuLawValues, Samples(new PcmReader(new RawReader(new MemoryStream(MuLaw), Listed(7))).ReadData()));
		}

		[Fact]
		public void PcmReaderDecodesALawInACaf()
		{
			MemoryStream caf = new MemoryStream();
			// Writes the A-law bytes under a PCM description.
			new CafWriter(caf, Pcm16).WriteData(ALaw);
			byte[] bytes = caf.ToArray();
			// Offset 28 follows the 8-byte file header, the 12-byte desc header and the 8-byte
			// sample rate. This replaces the format id with the one built from StringTable.Text25.
			BitConverter.GetBytes(CafUtil.FourccBytes(StringTable.Text25())).CopyTo(bytes, 8 + 12 + 8);
			Assert.Equal(ALawValues, Samples(new PcmReader(new CafReader(new MemoryStream(bytes))).ReadData()));
		}

		/// <summary>An AIFF-C file of 8000 Hz mono data, with the compression id the reader looks for.</summary>
		static byte[] Aifc(string compression, byte[] data, int frames)
		{
			MemoryStream file = new MemoryStream();
			BinaryWriter w = new BinaryWriter(file);
			// Form size: 4 for the form type, 12 for the version chunk, 30 for the common chunk (8
			// + 22), 16 for the sound chunk header plus its offset and block size, and the data.
			CafUtil.WriteChunk32(w, StringTable.Text284(), (uint)(4 + 12 + 30 + 16 + data.Length));
			CafUtil.WriteChunk(w, StringTable.Text286());
			CafUtil.WriteFverChunk(w);
			// 22 bytes: the 18 bytes of a plain common chunk plus the 4-byte compression id.
			CafUtil.WriteChunk32(w, StringTable.Text287(), 22);
			w.Write(CafUtil.ReverseBytes((ushort)1));
			w.Write(CafUtil.ReverseBytes((uint)frames));
			w.Write(CafUtil.ReverseBytes((ushort)16));
			w.Write(CafUtil.UIntToExtended(8000));
			w.Write(CafUtil.FourccBytes(compression));
			CafUtil.WriteChunk32(w, StringTable.Text283(), (uint)(8 + data.Length));
			w.Write(0L);
			w.Write(data);
			return file.ToArray();
		}

		[Theory]
		[InlineData("ima-adpcm", 2020)]
		[InlineData("gsm-full-rate", 1600)]
		public void PcmReaderDecodesImaAdpcmAndGsmInAnAifcAsSoxDoes(string encoding, int frames)
		{
			string wav = Path.Combine(Path.GetTempPath(), "dalretro-" + Guid.NewGuid().ToString("N") + ".wav");
			// The "s" suffix makes sox synthesize exactly that many samples, written with the
			// given encoding.
			AudioCompressionManager.ConvertBySox("sox", "-r 8000 -n", "-e " + encoding + " " + wav + " synth " + frames + "s sine 440 vol 0.5", false, null);
			MemoryStream expected = new MemoryStream();
			// Decoding the same file back to raw signed 16-bit gives the reference the reader must
			// match byte for byte.
			AudioCompressionManager.ConvertBySox("sox", wav, "-t raw -e signed -b 16 -", true, new BinaryWriter(expected));
			byte[] bytes = File.ReadAllBytes(wav);
			File.Delete(wav);
			// Each byte becomes one character in the ASCII decoding, so the string index is the
			// byte offset. The +8 skips the "data" id and its 4-byte size, which is then read at
			// data - 4.
			int data = Encoding.ASCII.GetString(bytes).IndexOf("data") + 8;
			byte[] compressed = bytes.Skip(data).Take(BitConverter.ToInt32(bytes, data - 4)).ToArray();

			string id = encoding == "gsm-full-rate" ? StringTable.Text288() : StringTable.Text289();
			PcmReader reader = new PcmReader(new AiffReader(new MemoryStream(Aifc(id, compressed, frames))));
			// Mono 16-bit output is 2 bytes a sample.
			Assert.Equal(frames * 2, expected.Length);
			Assert.Equal(expected.ToArray(), reader.ReadData());
		}

		[Fact]
		public void AcmConverterTurnsCdPcmInto8000HzMono8Bit()
		{
			// 44100 Hz stereo 16-bit to 8000 Hz mono 8-bit. One second of input therefore becomes
			// 8000 output bytes.
			AcmConverter converter = new AcmConverter(AudioCompressionManager.GetPcmFormat(2, 16, 44100), AudioCompressionManager.GetPcmFormat(1, 8, 8000), false);
			// Half a second with left 16384 and right 8192, then half a second of silence.
			byte[] loud = new byte[44100 * 2], quiet = new byte[44100 * 2];
			for (int i = 0; i < loud.Length; i += 4)
			{
				BitConverter.GetBytes((short)16384).CopyTo(loud, i);
				BitConverter.GetBytes((short)8192).CopyTo(loud, i + 2);
			}
			byte[] output = converter.Convert(loud).Concat(converter.Convert(quiet)).ToArray();
			converter.Close();
			Assert.Equal(8000, output.Length);
			// Mono is the average, (16384 + 8192) / 2 = 12288. As unsigned 8-bit that is 128 + 48
			// = 176.
			Assert.All(output.Take(4000), b => Assert.Equal(128 + 12288 / 256, b));
			// Silence maps to the 8-bit midpoint, 128.
			Assert.All(output.Skip(4000), b => Assert.Equal(128, b));
		}

		[Fact]
		public void AcmConverterEndsInAudioExceptionForAnUnsupportedPair()
		{
			// The failure must surface when the converter is built, not at Convert.
			Assert.Throws<AudioException>(() => new AcmConverter(Pcm16, AudioCompressionManager.GetMp3Format(1, 64, 8000), false));
		}
	}
}
