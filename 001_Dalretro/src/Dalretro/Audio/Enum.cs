namespace Dalretro.Audio
{
    /// <summary>
    /// Provides the SoxAudioFileType enumeration, containing values that specify various 
    /// of the supported by the sox engine file formats.
    /// </summary>
    public enum SoxAudioFileType
    {
        /// <summary>
        /// Specifies a compressed Audio Interchange (AIFF-C) file format.
        /// </summary>
        Aifc,
        
        /// <summary>
        /// Specifies an Audio Interchange file format.
        /// </summary>
        Aiff, 

        /// <summary>
        /// Specifies a Sun/NeXT .au file format.
        /// </summary>
        Au,
        
        /// <summary>
        /// Specifies a Macintosh HCOM format.
        /// </summary>
        Hcom,

        /// <summary>
        /// Specifies a Creative Labs .voc file format.
        /// </summary>
        Voc,
        
        /// <summary>
        /// Specifies a Microsoft WAV file format.
        /// </summary>
        Wav,
        
        /// <summary>
        /// Specifies a GSM format.
        /// </summary>
        Gsm,

        /// <summary>
        /// Specifies a LPC-10 (or LPC10) format.
        /// </summary>
        Lpc10,
      
        /// <summary>
        /// Specifies an OGG/Vorbis file format.
        /// </summary>
        Ogg,

        /// <summary>
        /// Specifies a WavPack file format.
        /// </summary>
        Wv
    }

    /// <summary>
    ///  Provides the ToneType enumeration, which contains values that specify the type of the tone
    /// to be produced including Sine, Square and Sawtooth
    /// </summary>
    public enum ToneType
    {
        /// <summary>
        /// The tone will have a sine shape.
        /// </summary>
        Sine, 

        /// <summary>
        /// The tone will have a square shape.
        /// </summary>
        Square,

        /// <summary>
        /// The tone will have a saw tooth shape.
        /// </summary>
        Sawtooth,

        /// <summary>
        /// The tone will have a triangle shape.
        /// </summary>
        Triangle
    }

    /// <summary>
    /// Provides the WriteMode enumeration, contains values that specify write modes
    /// of the audio data into a stream or file including overwrite and insert.
    /// </summary>
    public enum WriteMode
    {
        /// <summary>
        /// Overwrites the existing audio data with the new audio data.
        /// </summary>
        Overwrite,
        /// <summary>
        /// Inserts the new audio data into the stream or file before the old audio data.
        /// </summary>
        Insert
    }
}
