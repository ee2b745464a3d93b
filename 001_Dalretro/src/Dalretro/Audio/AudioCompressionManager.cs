using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using About;
using Strings;

namespace Dalretro.Audio
{
	/// <summary>
	/// Format blocks (WAVEFORMATEX in unmanaged memory), the Audio Compression Manager's format
	/// lists, size conversions, the WAVE INFO and ID3v1 tags, and conversion through sox.
	/// </summary>
	[CLSCompliant(true)]
	public static class AudioCompressionManager
	{
		private const short PcmFormatTag = 1;
		private const short Mpeg3FormatTag = 0x55;
		private static readonly int WaveFormatSize = Marshal.SizeOf(typeof(WaveFormat));

		/// <summary>
		/// Reads the WAVEFORMATEX block a format pointer points to.
		/// </summary>
		public static WaveFormat GetWaveFormat(IntPtr format)
		{
			return (WaveFormat)Marshal.PtrToStructure(format, typeof(WaveFormat));
		}

		/// <summary>
		/// The bytes of a format block: the WAVEFORMATEX fields and, except for PCM, its cbSize
		/// extra bytes.
		/// </summary>
		public static byte[] FormatBytes(IntPtr format)
		{
			WaveFormat wf = GetWaveFormat(format);
			byte[] bytes = new byte[WaveFormatSize + (wf.wFormatTag == PcmFormatTag ? 0 : wf.cbSize)];
			Marshal.Copy(format, bytes, 0, bytes.Length);
			if (wf.wFormatTag == PcmFormatTag)
				bytes[WaveFormatSize - 2] = bytes[WaveFormatSize - 1] = 0;
			return bytes;
		}

		private static IntPtr AllocFormat(WaveFormat wf, int size)
		{
			IntPtr format = Marshal.AllocHGlobal(size);
			Marshal.Copy(new byte[size], 0, format, size);
			Marshal.StructureToPtr(wf, format, false);
			return format;
		}

		/// <summary>
		/// A PCM format block for the given channels, bits per sample and sample rate.
		/// </summary>
		public static IntPtr GetPcmFormat(short channels, short bitsPerSample, int samplesPerSec)
		{
			WaveFormat wf = new WaveFormat();
			wf.wFormatTag = PcmFormatTag;
			wf.nChannels = channels;
			wf.nSamplesPerSec = samplesPerSec;
			wf.wBitsPerSample = bitsPerSample;
			wf.nBlockAlign = (short)(channels * bitsPerSample / 8);
			wf.nAvgBytesPerSec = samplesPerSec * wf.nBlockAlign;
			return AllocFormat(wf, WaveFormatSize);
		}

		/// <summary>
		/// An MPEG Layer-3 format block (MPEGLAYER3WAVEFORMAT) for the given channels, bit rate in
		/// kbit/s and sample rate.
		/// </summary>
		public static IntPtr GetMp3Format(short channels, short bitRate, int samplesPerSec)
		{
			WaveFormat wf = new WaveFormat();
			wf.wFormatTag = Mpeg3FormatTag;
			wf.nChannels = channels;
			wf.nSamplesPerSec = samplesPerSec;
			wf.nAvgBytesPerSec = bitRate * 1000 / 8;
			wf.nBlockAlign = 1;
			wf.cbSize = 12;
			IntPtr format = AllocFormat(wf, WaveFormatSize + wf.cbSize);
			Marshal.WriteInt16(format, WaveFormatSize, 1);                     // wID: MPEGLAYER3_ID_MPEG
			Marshal.WriteInt32(format, WaveFormatSize + 2, 2);                 // fdwFlags: padding off
			Marshal.WriteInt16(format, WaveFormatSize + 6, (short)(144000 * bitRate / samplesPerSec)); // nBlockSize
			Marshal.WriteInt16(format, WaveFormatSize + 8, 1);                 // nFramesPerBlock
			Marshal.WriteInt16(format, WaveFormatSize + 10, 1393);             // nCodecDelay
			return format;
		}

		/// <summary>
		/// The formats the installed ACM drivers offer for the format tag, and for the channels,
		/// sample rate and bits per sample where those are set.
		/// </summary>
		public static FormatDetails[] GetFormatList(WaveFormat format)
		{
			ArrayList list = new ArrayList();
			int size = AcmMetrics.GetMaxFormatSize();
			NativeDefinitions.AcmFormatDetails details = new NativeDefinitions.AcmFormatDetails();
			details.Size = Marshal.SizeOf(details);
			details.FormatTag = format.wFormatTag;
			details.FormatSize = size;
			details.Format = AllocFormat(format, size);
			int flags = 0x10000;                               // ACM_FORMATENUMF_WFORMATTAG
			if (format.nChannels != 0) flags |= 0x20000;       // ACM_FORMATENUMF_NCHANNELS
			if (format.nSamplesPerSec != 0) flags |= 0x40000;  // ACM_FORMATENUMF_NSAMPLESPERSEC
			if (format.wBitsPerSample != 0) flags |= 0x80000;  // ACM_FORMATENUMF_WBITSPERSAMPLE
			NativeDefinitions.AcmFormatEnumCallback callback = delegate (int id, ref NativeDefinitions.AcmFormatDetails found, IntPtr instance, int support)
			{
				byte[] bytes = new byte[found.FormatSize];
				Marshal.Copy(found.Format, bytes, 0, bytes.Length);
				FormatDetails fd = new FormatDetails();
				fd.FormatHandle = Marshal.AllocHGlobal(bytes.Length);
				Marshal.Copy(bytes, 0, fd.FormatHandle, bytes.Length);
				list.Add(fd);
				return true;
			};
			try
			{
				// A failed enumeration lists nothing.
				NativeDefinitions.AcmFormatEnum(IntPtr.Zero, ref details, callback, IntPtr.Zero, flags);
			}
			finally
			{
				Marshal.FreeHGlobal(details.Format);
				GC.KeepAlive(callback);
			}
			return (FormatDetails[])list.ToArray(typeof(FormatDetails));
		}

		/// <summary>
		/// The format of the given format tag that the ACM suggests for converting the format to.
		/// </summary>
		public static IntPtr GetCompatibleFormat(IntPtr format, int formatTag)
		{
			int size = AcmMetrics.GetMaxFormatSize();
			WaveFormat wf = new WaveFormat();
			wf.wFormatTag = (short)formatTag;
			IntPtr suggested = AllocFormat(wf, size);
			// ACM_FORMATSUGGESTF_WFORMATTAG: the suggestion keeps the given format tag.
			int error = NativeDefinitions.AcmFormatSuggest(IntPtr.Zero, format, suggested, size, 0x10000);
			if (error != 0)
			{
				Marshal.FreeHGlobal(suggested);
				throw new AudioException();
			}
			return suggested;
		}

		/// <summary>
		/// Called before a stream open is tried again after the ACM found no conversion; every
		/// installed driver is already in use, so there is nothing more to load here.
		/// </summary>
		public static void GetConversion()
		{
		}

		/// <summary>
		/// The bytes that the given milliseconds take in the format, in whole blocks.
		/// </summary>
		public static int Milliseconds2Bytes(IntPtr format, int milliseconds)
		{
			WaveFormat wf = GetWaveFormat(format);
			int bytes = (int)((long)wf.nAvgBytesPerSec * milliseconds / 1000);
			if (wf.nBlockAlign > 1)
				bytes -= bytes % wf.nBlockAlign;
			return bytes;
		}

		/// <summary>
		/// The bytes that the given seconds take in the format.
		/// </summary>
		public static int Seconds2Bytes(WaveFormat format, int seconds)
		{
			return seconds * format.nAvgBytesPerSec;
		}

		/// <summary>
		/// Reads the LIST INFO chunk of a wave stream, with the chunk ids WaveWriter writes.
		/// offset is set to where the chunk starts, or -1 when the stream has none.
		/// </summary>
		public static Dictionary<WaveInfo, string> LoadInfo(WaveReader reader, ref int offset)
		{
			Dictionary<WaveInfo, string> info = new Dictionary<WaveInfo, string>();
			Stream stream = reader.BaseStream;
			byte[] data = new byte[stream.Length];
			stream.Position = 0;
			int read = 0, n;
			while (read < data.Length && (n = stream.Read(data, read, data.Length - read)) > 0)
				read += n;

			byte[] list = Encoding.ASCII.GetBytes(StringTable.Text159());
			byte[] kind = Encoding.ASCII.GetBytes(StringTable.Text160());
			offset = -1;
			for (int i = 0; i + list.Length + 4 + kind.Length <= read && offset < 0; i++)
				if (Matches(data, i, list) && Matches(data, i + list.Length + 4, kind))
					offset = i;
			if (offset < 0)
				return info;

			int end = (int)Math.Min(read, offset + list.Length + 4L + BitConverter.ToInt32(data, offset + list.Length));
			int pos = offset + list.Length + 4 + kind.Length;
			while (pos + 8 <= end)
			{
				string id = Encoding.ASCII.GetString(data, pos, 4);
				int size = BitConverter.ToInt32(data, pos + 4);
				pos += 8;
				if (size < 0 || pos + size > end)
					break;
				foreach (KeyValuePair<WaveInfo, string> entry in WaveWriter.mapping)
					if (entry.Value == id)
						info[entry.Key] = Encoding.ASCII.GetString(data, pos, size).TrimEnd('\0');
				pos += size;
			}
			return info;
		}

		private static bool Matches(byte[] data, int offset, byte[] value)
		{
			for (int i = 0; i < value.Length; i++)
				if (data[offset + i] != value[i])
					return false;
			return true;
		}

		/// <summary>
		/// Reads the ID3v1 tag in the last 128 bytes of an MP3 stream, with the tag id Mp3Writer
		/// writes; null when there is none.
		/// </summary>
		public static ID3v1 Read(Mp3Reader reader)
		{
			Stream stream = reader.BaseStream;
			if (stream.Length < 128)
				return null;
			byte[] tag = new byte[128];
			stream.Position = stream.Length - 128;
			int read = 0, n;
			while (read < tag.Length && (n = stream.Read(tag, read, tag.Length - read)) > 0)
				read += n;
			if (Encoding.ASCII.GetString(tag, 0, 3) != StringTable.Text184())
				return null;

			ID3v1 id3 = new ID3v1();
			id3.Title = Field(tag, 3, 30);
			id3.Artist = Field(tag, 33, 30);
			id3.Album = Field(tag, 63, 30);
			id3.Year = Field(tag, 93, 4);
			id3.Comment = Field(tag, 97, 30);
			id3.Genre = tag[127];
			return id3;
		}

		private static string Field(byte[] tag, int offset, int length)
		{
			return Encoding.ASCII.GetString(tag, offset, length).TrimEnd('\0', ' ');
		}

		/// <summary>
		/// Runs sox with the input arguments and the output arguments. With toStream the output
		/// goes to sox's standard output and is copied to the writer. A non-zero exit ends in a
		/// SoxException with sox's exit code and its error text.
		/// </summary>
		public static void ConvertBySox(string sox, string from, string to, bool toStream, BinaryWriter writer)
		{
			ProcessStartInfo start = new ProcessStartInfo(sox, from + " " + to);
			start.UseShellExecute = false;
			start.CreateNoWindow = true;
			start.RedirectStandardError = true;
			start.RedirectStandardOutput = toStream;
			using (Process process = Process.Start(start))
			{
				System.Threading.Tasks.Task<string> error = process.StandardError.ReadToEndAsync();
				if (toStream)
				{
					MemoryStream output = new MemoryStream();
					process.StandardOutput.BaseStream.CopyTo(output);
					writer.Write(output.ToArray());
					writer.Flush();
				}
				process.WaitForExit();
				if (process.ExitCode != 0)
					throw new SoxException(process.ExitCode, error.Result);
			}
		}
	}
}
