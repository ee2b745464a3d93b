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
		static readonly IntPtr Pcm16 = AudioCompressionManager.GetPcmFormat(1, 16, 8000);

		static byte[] Tone(int samples)
		{
			byte[] b = new byte[samples * 2];
			for (int i = 0; i < samples; i++)
			{
				short v = (short)(10000 * Math.Sin(i * 0.1));
				b[2 * i] = (byte)v;
				b[2 * i + 1] = (byte)(v >> 8);
			}
			return b;
		}

		static uint BigEndian32(byte[] b, int at)
		{
			return (uint)(b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3]);
		}

		/// <summary>MPEG-1 layer III frames at 128 kbit/s, 44100 Hz, stereo: 417 bytes each.</summary>
		static byte[] Frames(int count)
		{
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
			new CafWriter(file, Pcm16).WriteData(Tone(8000));
			byte[] bytes = file.ToArray();
			Assert.Equal(16000u, BigEndian32(bytes, bytes.Length - 16000 - 4));

			CafReader reader = new CafReader(new MemoryStream(bytes));
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(reader.ReadFormat());
			Assert.Equal(new[] { 1, 1, 8000, 16 }, new[] { (int)wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.wBitsPerSample });
			Assert.Equal(16000, reader.GetLengthInBytes());
			Assert.Equal(1000, reader.GetDurationInMS());
			Assert.Equal(Tone(8000), reader.ReadData());
			Assert.Equal(Tone(8000).Skip(8000).Take(4000), reader.ReadDataInBytes(8000, 4000));
		}

		[Theory]
		[InlineData(8)]
		[InlineData(16)]
		public void AiffWriterWritesAifcPcmWithItsSizes(short bits)
		{
			MemoryStream file = new MemoryStream();
			AiffWriter writer = new AiffWriter(file, AudioCompressionManager.GetPcmFormat(2, bits, 22050));
			byte[] data = Tone(500);
			writer.WriteData((byte[])data.Clone());
			byte[] bytes = file.ToArray();
			Assert.Equal((uint)bytes.Length - 8, BigEndian32(bytes, 4));
			Assert.Equal(StringTable.Text286(), Encoding.ASCII.GetString(bytes, 8, 4));
			byte[] tail = bytes.Skip(bytes.Length - data.Length).ToArray();
			if (bits == 16)
				CafUtil.ReverseData16(tail);
			Assert.Equal(data, tail);
			Assert.Equal(2, bytes[12 + 12 + 8 + 1]);
			Assert.Equal((uint)(data.Length / (bits / 8 * 2)), BigEndian32(bytes, 12 + 12 + 8 + 2));

			// The compression id AiffWriter writes ("NONE" from CafUtil) is not the hidden id
			// the reader looks for, and with the placeholder strings the sound data lands on an
			// odd offset, so the written file does not read back here.
			AiffReader reader = new AiffReader(new MemoryStream(bytes));
			Assert.Equal(IntPtr.Zero, reader.ReadFormat());
			Assert.Equal(-1, reader.GetLengthInBytes());
		}

		[Fact]
		public void AiffReaderReadsPcmAiffFormatAndSwapsSamples()
		{
			MemoryStream file = new MemoryStream();
			BinaryWriter w = new BinaryWriter(file);
			byte[] data = Tone(100);
			byte[] swapped = (byte[])data.Clone();
			CafUtil.ReverseData16(swapped);
			CafUtil.WriteChunk32(w, StringTable.Text284(), (uint)(4 + 26 + 16 + data.Length));
			CafUtil.WriteChunk(w, StringTable.Text285());
			CafUtil.WriteChunk32(w, StringTable.Text287(), 18);
			w.Write(CafUtil.ReverseBytes((ushort)1));
			w.Write(CafUtil.ReverseBytes(100u));
			w.Write(CafUtil.ReverseBytes((ushort)16));
			w.Write(CafUtil.UIntToExtended(8000));
			CafUtil.WriteChunk32(w, StringTable.Text283(), (uint)data.Length);
			w.Write(0L);
			w.Write(swapped);

			AiffReader reader = new AiffReader(new MemoryStream(file.ToArray()));
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(reader.ReadFormat());
			Assert.Equal(new[] { 1, 1, 8000, 16 }, new[] { (int)wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.wBitsPerSample });
			Assert.Equal(data.Length, reader.GetLengthInBytes());
			Assert.Equal(data, reader.ReadData());
		}

		[Fact]
		public void Mp3ReaderFindsTheFirstFrameWithOrWithoutAnId3v2Tag()
		{
			byte[] id3v2 = new byte[30];
			Encoding.ASCII.GetBytes("ID3").CopyTo(id3v2, 0);
			id3v2[3] = 3;
			id3v2[9] = 20;
			foreach (byte[] prefix in new[] { new byte[0], id3v2, new byte[] { 0x00, 0xFF, 0x00 } })
			{
				Mp3Reader reader = new Mp3Reader(new MemoryStream(prefix.Concat(Frames(10)).ToArray()));
				WaveFormat wf = AudioCompressionManager.GetWaveFormat(reader.ReadFormat());
				Assert.Equal(new[] { 0x55, 2, 44100, 16000 }, new[] { (int)wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.nAvgBytesPerSec });
				Assert.Equal(4170, reader.GetLengthInBytes());
				Assert.Equal(260, reader.GetDurationInMS());
				Assert.Equal(Frames(10), reader.ReadData());
			}

			byte[] noNextFrame = Frames(2).Take(420).ToArray();
			Assert.True(Mp3Reader.IsFrameHeader(noNextFrame, 0));
			Assert.NotEqual(IntPtr.Zero, Mp3Reader.ReadFrameFormat(noNextFrame, 0));
			noNextFrame[417] = 0;
			Assert.Equal(IntPtr.Zero, Mp3Reader.ReadFrameFormat(noNextFrame, 0));
			Assert.False(Mp3Reader.IsFrameHeader(new byte[] { 0xFF, 0xFB, 0xF0, 0x64 }, 0));
		}

		[Fact]
		public void Mp3WriterAppendsFramesAndTagsWhileTheReaderReadsTheSameStream()
		{
			MemoryStream short_ = new MemoryStream();
			Mp3ReadWriter empty = new Mp3ReadWriter(short_);
			empty.WriteID3v1Tag(new ID3v1 { Title = "title", Genre = 7 });
			byte[] tag = short_.ToArray();
			Assert.Equal(128, tag.Length);
			Assert.Equal("title", Encoding.ASCII.GetString(tag, 3, 5));
			Assert.Equal(7, tag[127]);

			MemoryStream stream = new MemoryStream();
			stream.Write(Frames(2), 0, 834);
			Mp3ReadWriter rw = new Mp3ReadWriter(stream);
			rw.WriteData(Frames(3));
			Assert.Equal(5 * 417, rw.GetLengthInBytes());
			rw.WriteID3v1Tag(new ID3v1 { Artist = "artist" });
			Assert.Equal(5 * 417 + 128, stream.Length);
			Assert.Equal("artist", Encoding.ASCII.GetString(stream.ToArray(), 5 * 417 + 33, 6));
			// The tag id is a hidden string; the placeholder does not fit its three bytes, so the
			// tag written here does not read back as one.
			Assert.Null(rw.ReadID3v1Tag());
		}

		[Fact]
		public void RawDataPassesStraightThroughPcmReader()
		{
			MemoryStream raw = new MemoryStream();
			RawWriter writer = new RawWriter(raw);
			writer.WriteData(Tone(4000));
			writer.WriteData(Tone(4000));
			Assert.Equal(16000, raw.Length);

			RawReader source = new RawReader(new MemoryStream(raw.ToArray()), Pcm16);
			Assert.Equal(1600, source.Milliseconds2Bytes(100));
			Assert.Equal(Tone(8000).Skip(100).Take(50), source.ReadDataInBytes(100, 50));
			PcmReader reader = new PcmReader(source);
			Assert.True(Pcm16 == reader.ReadFormat());
			Assert.Equal(raw.ToArray(), reader.ReadData());
			Assert.Equal(1000, reader.GetDurationInMS());
			Assert.Empty(reader.ReadData(1));
			Assert.Equal(16000, new PcmReader(Pcm16, raw.ToArray()).ReadData(0, 1).Length);
		}

		[Fact]
		public void WaveWriterOutputAndTheInfoTag()
		{
			MemoryStream stream = new MemoryStream();
			WaveWriter writer = new WaveWriter(stream, AudioCompressionManager.FormatBytes(Pcm16));
			writer.WriteData(Tone(100));
			long length = stream.Length;
			// The RIFF ids are hidden strings: with the placeholders the header does not read back.
			Assert.Throws<WaveReaderException>(() => new WaveReader(new MemoryStream(stream.ToArray())).ReadFormat());

			WaveReadWriter rw = new WaveReadWriter(stream, AudioCompressionManager.FormatBytes(Pcm16));
			rw.WriteInfoTag(new Dictionary<WaveInfo, string> { { WaveInfo.Artist, "ab" } });
			int offset = -1;
			Dictionary<WaveInfo, string> info = AudioCompressionManager.LoadInfo(rw, ref offset);
			Assert.Equal(length, offset);
			Assert.StartsWith("ab", info[WaveInfo.Artist]);
			rw.WriteInfoTag(null);
			Assert.Equal(length, stream.Length);
		}

		[Fact]
		public void SoundLevelMeterDrawsItsSamplesUnlessOwnerDrawn()
		{
			SoundLevelMeter meter = new SoundLevelMeter();
			meter.Size = new Size(100, 40);
			meter.Data = new short[] { 0, 16000, -16000, 0 };
			Assert.True(Bounds(Paint(meter), Color.Lime).Height > 10);

			meter.Data = null;
			Assert.Equal(1, Bounds(Paint(meter), Color.Lime).Height);
			meter.OwnerDraw = true;
			Assert.True(Bounds(Paint(meter), Color.Lime).IsEmpty);

			meter.BorderStyle = BorderStyle.FixedSingle;
			Assert.Throws<InvalidEnumArgumentException>(() => meter.BorderStyle = (BorderStyle)42);
		}

		[Fact]
		public void SoxRunsTheRealProgramAndEndsInItsResult()
		{
			SoxException e = Assert.Throws<SoxException>(() => Sox.Convert("sox", "in.wav", "out.wav"));
			Assert.NotEqual(0, e.Code);
			Assert.Contains("T032", e.Message);

			MemoryStream output = new MemoryStream();
			AudioCompressionManager.ConvertBySox("sox", "-n", "-t wav - synth 0.1 sine 440", true, new BinaryWriter(output));
			Assert.Equal("RIFF", Encoding.ASCII.GetString(output.ToArray(), 0, 4));
		}

		[Fact]
		public void CompressedInputEndsInTheCodesOwnExceptionsWithoutCodecs()
		{
			WaveFormat alaw = new WaveFormat { wFormatTag = 6, nChannels = 1, nSamplesPerSec = 8000, nAvgBytesPerSec = 8000, nBlockAlign = 1, wBitsPerSample = 8 };
			IntPtr format = Marshal.AllocHGlobal(18);
			Marshal.StructureToPtr(alaw, format, false);
			Assert.Empty(AudioCompressionManager.GetFormatList(alaw));
			Assert.Throws<AudioException>(() => new PcmReader(format, new byte[100]));
			Assert.Equal(StringTable.Text7(), Assert.Throws<AudioException>(() => new AcmConverter(format, Pcm16, false)).Message);
			Assert.Throws<AviReaderException>(() => new AviReader(new MemoryStream(new byte[100])));

			MemoryStream caf = new MemoryStream();
			new CafWriter(caf, Pcm16);
			byte[] bytes = caf.ToArray();
			BitConverter.GetBytes(CafUtil.FourccBytes(StringTable.Text25())).CopyTo(bytes, 8 + 12 + 8);
			Assert.Throws<IndexOutOfRangeException>(() => new CafReader(new MemoryStream(bytes)).ReadFormat());
		}
	}
}
