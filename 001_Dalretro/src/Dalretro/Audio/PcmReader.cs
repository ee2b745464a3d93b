using System;
using System.IO;

namespace Dalretro.Audio {
	[CLSCompliant(true)]
	public class PcmReader : IAudioReader {
		private IAudioReader re;
		private nint f1;
		private nint f2;
		private AcmConverter con;
		private bool nc;

		/// <summary>
		/// Create reader
		/// </summary>
		/// <param name="format">pcm audio format</param>
		/// <param name="data">pcm audio data</param>
		public PcmReader(nint format, byte[] data)
			: this((IAudioReader)new RawReader(new MemoryStream(data), format)) {
		}

		/// <summary>
		/// Create PcmReader
		/// </summary>
		/// <param name="ir">source audio reader</param>
		public PcmReader(IAudioReader ir) {
			re = ir;

			f1 = re.ReadFormat();
			WaveFormat wf = AudioCompressionManager.GetWaveFormat(f1);
			// Format tag 1 is uncompressed PCM; such input needs no converter, so con stays null
			// and every read passes bytes straight through.
			nc = wf.wFormatTag == 1;
			if(!nc) {
				// Asks for a PCM format compatible with the compressed source; ReadFormat reports
				// this one, so callers always see PCM.
				f2 = AudioCompressionManager.GetCompatibleFormat(f1, 1);
				con = new AcmConverter(f1, f2, false);
			} else {
				f2 = f1;
			}
		}

		public void Close() {
			if(con != null) {
				con.Close();
			}
			// The converter is closed before the source; con is null for PCM input.
			re.Close();
		}

		public int Milliseconds2Bytes(int milliseconds) {
			throw new Exception("The method or operation is not implemented.");
		}

		public nint ReadFormat() {
			return f2;
		}

		public byte[] ReadData() {
			byte[] data = re.ReadData();
			// Each call converts only the bytes returned by this read, and the result may differ
			// in length from the source bytes.
			byte[] pcm = nc ? data : con.Convert(data);
			return pcm;
		}

		public int GetDurationInMS() {
			// Duration comes from the source, because conversion to PCM keeps the playing time.
			int ms = re.GetDurationInMS();
			return ms;
		}

		public int GetLengthInBytes() {
			throw new Exception("The method or operation is not implemented.");
		}

		public byte[] ReadData(int skipSeconds) {
			byte[] data = re.ReadData(skipSeconds);
			byte[] pcm = nc ? data : con.Convert(data);
			return pcm;
		}

		public byte[] ReadDataInBytes(int skipBytes) {
			throw new Exception("The method or operation is not implemented.");
		}

		public byte[] ReadData(int skipSeconds, int readSeconds) {
			byte[] data = re.ReadData(skipSeconds, readSeconds);
			byte[] pcm = nc ? data : con.Convert(data);
			return pcm;
		}

		public byte[] ReadDataInBytes(int skipBytes, int readBytes) {
			throw new Exception("The method or operation is not implemented.");
		}
	}
}
