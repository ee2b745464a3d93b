/*
 * Transcodes audio from a reader into an in-memory wave stream and reads back its format block and
 * sample bytes, either through a transcoder or through a stream reader adapter. It also lists a
 * media object's input or output types as AudioStream lists, scales byte counts between two
 * formats, and binds a display name to a media object through a COM moniker. The static methods
 * share no state, and Dispose does nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using Dalretro.Audio;

namespace About
{
	/// <summary>
	/// Helpers for media objects and transcoding of audio streams.
	/// </summary>
	internal abstract class AudioHelpers : IDisposable
	{
		internal static readonly Guid SubTypePcmGuid = new Guid (0x00000001, (short) 0x0000, (short) 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
		internal static readonly Guid MediaTypeAudioGuid = new Guid (0x73647561, (short) 0x0000, (short) 0x0010, 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71);
		internal static readonly Guid FormatTypeGuid = new Guid (0x05589F81u, (ushort) 0xC356, (ushort) 0x11CE, 0xBF, 0x01, 0x00, 0xAA, 0x00, 0x55, 0x59, 0x5A);
		/// <summary>
		/// Parsed from string table entries when the type is initialized, so a malformed entry
		/// makes every use of the class fail.
		/// </summary>
		internal static readonly Guid ClassIdGuid = new Guid (Strings.StringTable.Text5 ());
		internal static readonly Guid InterfaceIdGuid = new Guid (Strings.StringTable.Text6 ());

		protected AudioHelpers ()
		{
		}

		/// <summary>
		/// Transcodes the audio of a reader and returns its wave format and data.
		/// </summary>
		public static void ExtractWaveData (IAudioReader reader, out IntPtr format, out byte [] data)
		{
			Transcoding.WaveTranscoder transcoder = new Transcoding.WaveTranscoder (reader);
			MemoryStream stream = new MemoryStream ();
			IntPtr streamFormat = transcoder.CurrentStream ().GetFormat ();
			// The WaveWriter constructor writes the RIFF, format and data headers at once, so the
			// stream already holds a wave header before any samples arrive.
			WaveWriter writer = new WaveWriter (stream, AudioCompressionManager.FormatBytes (streamFormat));
			WaveReader waveReader = null;
			try
			{
				transcoder.TranscodeTo (writer);
				// The reader shares the writer's MemoryStream. ReadFormat seeks to the start
				// itself, so the writer's position at the end does not matter.
				waveReader = new WaveReader (stream);
				format = waveReader.ReadFormat ();
				data = waveReader.ReadData ();
			}
			finally
			{
				// Both values are read before the writer closes the shared stream in this block.
				// The returned format is unmanaged memory that the caller now owns.
				transcoder.Release ();
				writer.Close ();
				if (waveReader != null)
					waveReader.Close ();
			}
		}

		/// <summary>
		/// Transcodes the audio of a reader through the stream reader adapter and returns its wave format and data.
		/// </summary>
		public static void ExtractWaveDataViaAdapter (IAudioReader reader, out IntPtr format, out byte [] data)
		{
			Transcoding.StreamReaderAdapter adapter = new Transcoding.StreamReaderAdapter (reader);
			MemoryStream stream = new MemoryStream ();
			IntPtr streamFormat = adapter.CurrentStream ().GetFormat ();
			WaveWriter writer = new WaveWriter (stream, AudioCompressionManager.FormatBytes (streamFormat));
			WaveReader waveReader = null;
			try
			{
				adapter.TranscodeTo (writer);
				waveReader = new WaveReader (stream);
				format = waveReader.ReadFormat ();
				data = waveReader.ReadData ();
			}
			finally
			{
				adapter.Release ();
				writer.Close ();
				if (waveReader != null)
					waveReader.Close ();
			}
		}

		internal static List<AudioStream> EnumerateFormats (NativeDefinitions.IMediaObjectTypes mediaObject)
		{
			List<AudioStream> streams = new List<AudioStream> ();
			int result = 0;
			// Stops at the first nonzero result, and that failing index is not added. For example,
			// types at 0 and 1 with a failure at 2 give two entries. Only stream 0 is queried.
			for (int index = 0; result == 0; index ++)
			{
				NativeDefinitions.DmoMediaType mediaType = new NativeDefinitions.DmoMediaType ();
				result = mediaObject.GetInputType (0, index, mediaType);
				if (result == 0)
				{
					streams.Add (new AudioStream (mediaType));
				}
			}
			return streams;
		}

		internal static List<AudioStream> EnumerateSources (NativeDefinitions.IMediaObjectTypes mediaObject)
		{
			List<AudioStream> streams = new List<AudioStream> ();
			int result = 0;
			for (int index = 0; result == 0; index ++)
			{
				NativeDefinitions.DmoMediaType mediaType = new NativeDefinitions.DmoMediaType ();
				result = mediaObject.GetOutputType (0, index, mediaType);
				if (result == 0)
				{
					streams.Add (new AudioStream (mediaType));
				}
			}
			return streams;
		}

		/// <summary>
		/// Converts a target-format byte count back into source bytes, rounded down to whole source
		/// blocks. For example, a source of 176400 B/s with block 4 and a target of 16000 B/s turn
		/// 1000 into 11025, which then drops to 11024.
		/// </summary>
		internal static int ScaleByteCount (WaveFormat source, WaveFormat target, long count)
		{
			double ratio = (double) target.nAvgBytesPerSec / (double) source.nAvgBytesPerSec;
			int bytes = (int) (count / ratio);
			if (bytes % source.nBlockAlign != 0)
			{
				bytes -= bytes % source.nBlockAlign;
			}
			return bytes;
		}

		internal static NativeDefinitions.IMediaObject BindFileMoniker (string displayName)
		{
			int result = 0;
			NativeDefinitions.IMediaObject mediaObject = null;
			IBindCtx bindContext = null;
			IMoniker moniker = null;
			try
			{
				result = NativeDefinitions.CreateBindCtx (0, out bindContext);
				// Throws on any failing result, so the finally block still releases whatever was
				// already created.
				Marshal.ThrowExceptionForHR (result);
				int eaten;
				result = NativeDefinitions.MkParseDisplayName (bindContext, displayName, out eaten, out moniker);
				Marshal.ThrowExceptionForHR (result);
				Guid interfaceId = typeof (NativeDefinitions.IMediaObject).GUID;
				object boundObject;
				// Asks for the IMediaObject interface by the GUID declared on that interface type.
				moniker.BindToObject (bindContext, null, ref interfaceId, out boundObject);
				mediaObject = (NativeDefinitions.IMediaObject) boundObject;
			}
			finally
			{
				// Only the bind context and moniker are released here. The bound object is handed
				// to the caller.
				if (bindContext != null)
					Marshal.ReleaseComObject (bindContext);
				if (moniker != null)
					Marshal.ReleaseComObject (moniker);
			}
			return mediaObject;
		}

		public void Dispose ()
		{
		}
	}
}
