namespace Dalretro.Audio
{
    /// <summary>
    /// An audio source that can be read and written.
    /// </summary>
    public interface IAudioReadWriter : IAudioReader, IAudioWriter
    {
    }
}
