using System;
using System.IO;
using System.Windows.Forms;
using Dalretro.Audio;

// Example: writes a short tone to CAF and AIFF, reads each back, reads an MP3's format and
// duration, and shows the tone's samples in a SoundLevelMeter.
class Program
{
	static void Report(string name, AudioReader reader)
	{
		try
		{
			IntPtr format = reader.ReadFormat();
			if (format == IntPtr.Zero)
			{
				Console.WriteLine("{0}: no format read back", name);
				return;
			}
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(format);
			Console.WriteLine("{0}: format tag {1}, {2} channel(s), {3} Hz, {4} bits, {5} bytes, {6} ms",
				name, wf.wFormatTag, wf.nChannels, wf.nSamplesPerSec, wf.wBitsPerSample,
				reader.GetLengthInBytes(), reader.GetDurationInMS());
		}
		catch (Exception e)
		{
			Console.WriteLine("{0}: {1}: {2}", name, e.GetType().Name, e.Message);
		}
	}

	[STAThread]
	static void Main()
	{
		// Half a second of a 440 Hz tone, 16-bit mono at 8000 Hz.
		short[] samples = new short[4000];
		byte[] tone = new byte[samples.Length * 2];
		for (int i = 0; i < samples.Length; i++)
		{
			samples[i] = (short)(12000 * Math.Sin(2 * Math.PI * 440 * i / 8000));
			tone[2 * i] = (byte)samples[i];
			tone[2 * i + 1] = (byte)(samples[i] >> 8);
		}
		IntPtr pcm = AudioCompressionManager.GetPcmFormat(1, 16, 8000);

		MemoryStream caf = new MemoryStream();
		new CafWriter(caf, pcm).WriteData((byte[])tone.Clone());
		Report("CAF", new CafReader(new MemoryStream(caf.ToArray())));

		MemoryStream aiff = new MemoryStream();
		new AiffWriter(aiff, pcm).WriteData((byte[])tone.Clone());
		Report("AIFF", new AiffReader(new MemoryStream(aiff.ToArray())));

		// Ten MPEG-1 layer III frames, 128 kbit/s at 44100 Hz.
		byte[] mp3 = new byte[417 * 10];
		for (int f = 0; f < 10; f++)
		{
			mp3[417 * f] = 0xFF;
			mp3[417 * f + 1] = 0xFB;
			mp3[417 * f + 2] = 0x90;
			mp3[417 * f + 3] = 0x64;
		}
		Report("MP3", new Mp3Reader(new MemoryStream(mp3)));

		Form form = new Form();
		form.Text = "SoundLevelMeter";
		SoundLevelMeter meter = new SoundLevelMeter();
		meter.Dock = DockStyle.Fill;
		form.Controls.Add(meter);
		short[] shown = new short[200];
		Array.Copy(samples, shown, shown.Length);
		meter.Data = shown;
		Application.Run(form);
	}
}
