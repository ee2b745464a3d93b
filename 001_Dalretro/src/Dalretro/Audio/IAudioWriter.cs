using System.Linq;

/// <summary>
/// A namespace for reading and writing audio data to/from devices including files and streams
/// </summary>
namespace Dalretro.Audio
{
    /// <summary>
    /// Writes audio data to different destinations
    /// </summary>
    public interface IAudioWriter
    {
        /// <summary>
        /// Writes the data to the end of the destination
        /// </summary>
        /// <param name="buffer">The byte array to write.</param>
        void WriteData(byte[] buffer);
        
        /// <summary>
        /// Writes the data from the specified position 
        /// </summary>
        /// <param name="buffer">The byte array to write.</param>
        /// <param name="position">The position in the stream to write.</param>
        /// <returns>The number of bytes written.</returns>
        long WriteData(byte[] buffer, long position);

        /// <summary>
        /// Writes the specified data from the specific position using the specific mode.
        /// </summary>
        /// <param name="buffer">The byte array to write.</param>
        /// <param name="position">The position in the stream to write.</param>
        /// <param name="mode">Overwrite or insert mode</param>
        /// <returns>The number of bytes written.</returns>
        long WriteData(byte[] buffer, long position, WriteMode mode);
    }

}
