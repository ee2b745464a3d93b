using System;
using System.Linq;

/// <summary>
/// A namespace for reading and writing audio data to/from devices including files and streams
/// </summary>
namespace Dalretro.Audio
{
    /// <summary>
    /// Reads wav audio data from different sources
    /// </summary>
    public interface IAudioReader
    {
        /// <summary>
        /// Closes the reader and releases the memory it is using.
        /// </summary>     
        void Close();

        /// <summary>
        /// Converts a milliseconds value to a bytes value using the current 
        /// sample rate, averBytesPerSec, audio format, data rate, data length and so on.
        /// </summary>
        /// <param name="milliseconds">The milliseconds to be converted.</param>
        /// <returns>A bytes value (integer).</returns>
        int Milliseconds2Bytes(int milliseconds);

        /// <summary>
        /// Returns the format as a WaveFormatEx object pointer.
        /// </summary>
        /// <returns>The wave format as a pointer</returns>
        IntPtr ReadFormat();

        /// <summary>
        /// Reads the wave data into a new buffer
        /// </summary>
        /// <returns>A byte array containing the data</returns>
        byte[] ReadData();

        /// <summary>
        /// The duration of the audio data corresponding to the properties of the Wave object.
        /// </summary>
        /// <returns>The duration in milliSeconds.</returns>
        int GetDurationInMS();
        
        /// <summary>
        /// The length of the audio data corresponding to the properties of the Wave object.
        /// </summary>
        /// <returns>The length in bytes.</returns>
        int GetLengthInBytes();

        // Read the wave data after skipping the specified number of seconds.
        byte[] ReadData(int skipSeconds);

        // Read the wave data after skipping the specified number of bytes.
        byte[] ReadDataInBytes(int skipBytes);

        // Read the specified duration (in seconds) of wave data from this wave stream.
        byte[] ReadData(int skipSeconds, int readSeconds);

        // Read the specified length (in bytes) of wave data from this wave stream.
        byte[] ReadDataInBytes(int skipBytes, int readBytes);
    }

}
