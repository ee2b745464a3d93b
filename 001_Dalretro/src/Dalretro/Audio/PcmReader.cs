using System;
using System.IO;

namespace Dalretro.Audio {
	[CLSCompliant(true)]
	public class PcmReader : IAudioReader {
		private IAudioReader reader;
		private IntPtr sourceFormat;
		private IntPtr pcmFormat;
		private AcmConverter converter;
		private bool isPcm;

		/// <summary>
		/// Create reader
		/// </summary>
		/// <param name="format">pcm audio format</param>
		/// <param name="data">pcm audio data</param>
		public PcmReader(IntPtr format, byte[] data)
			: this(new RawReader(new MemoryStream(data), format)) {
		}

		/// <summary>
		/// Create PcmReader
		/// </summary>
		/// <param name="ir">source audio reader</param>
		public PcmReader(IAudioReader ir) {
			reader = ir;

			sourceFormat = reader.ReadFormat();
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(sourceFormat);
			// Format tag 1 is uncompressed PCM; such input needs no converter, so converter stays
			// null and every read passes bytes straight through.
			isPcm = wf.wFormatTag == 1;
			if(!isPcm) {
				// Asks for a PCM format compatible with the compressed source; ReadFormat reports
				// this one, so callers always see PCM.
				pcmFormat = AudioCompressionManager.GetCompatibleFormat(sourceFormat, 1);
				converter = new AcmConverter(sourceFormat, pcmFormat, false);
			} else {
				pcmFormat = sourceFormat;
			}
		}

		public void Close() {
			if(converter != null) {
				converter.Close();
			}
			// The converter is closed before the source; converter is null for PCM input.
			reader.Close();
		}

		public int Milliseconds2Bytes(int milliseconds) {
			throw new Exception("The method or operation is not implemented.");
		}

		public IntPtr ReadFormat() {
			return pcmFormat;
		}

		public byte[] ReadData() {
			byte[] data = reader.ReadData();
			// Each call converts only the bytes returned by this read, and the result may differ
			// in length from the source bytes.
			return isPcm ? data : converter.Convert(data);
		}

		public int GetDurationInMS() {
			// Duration comes from the source, because conversion to PCM keeps the playing time.
			return reader.GetDurationInMS();
		}

		public int GetLengthInBytes() {
			throw new Exception("The method or operation is not implemented.");
		}

		public byte[] ReadData(int skipSeconds) {
			byte[] data = reader.ReadData(skipSeconds);
			return isPcm ? data : converter.Convert(data);
		}

		public byte[] ReadDataInBytes(int skipBytes) {
			throw new Exception("The method or operation is not implemented.");
		}

		public byte[] ReadData(int skipSeconds, int readSeconds) {
			byte[] data = reader.ReadData(skipSeconds, readSeconds);
			return isPcm ? data : converter.Convert(data);
		}

		public byte[] ReadDataInBytes(int skipBytes, int readBytes) {
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
