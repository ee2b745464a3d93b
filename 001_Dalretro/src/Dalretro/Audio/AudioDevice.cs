using System;
using System.Windows.Forms;

/// <summary>
/// A namespace for reading and writing audio data to/from devices including files and streams
/// </summary>
namespace Dalretro.Audio
{
    /// <summary>
    /// <para>Provides the DeviceState enumeration, containing values that specify the state
    /// of the audio device including Closed, Opened, Stopped, Paused and InProgress.</para>
    /// </summary>
    public enum DeviceState
    {
        /// <summary>
        /// The Device is currently closed and can be opened by using AudioDevice.Open() method.
        /// </summary>
        Closed,

        /// <summary>
        /// The Device is currently opened but neither recording nor playing is in progress.
        /// </summary>
        Opened, 

        /// <summary>
        /// The Device is currently stopped regardless whether or not recording or playing is in progress.
        /// </summary>
        Stopped,
        
        /// <summary>
        /// The Device is currently running (recording or playing) and temporarily being paused.
        /// </summary>
        Paused,
        
        /// <summary>
        /// The Device is currently running (recording or playing) and in progress.
        /// </summary>
        InProgress

    }

    /// <summary>
    /// Provides the TimeFormat enumeration, containing the time formats for audio duration, length and position.
    /// </summary>
    [CLSCompliant(true)]
    public enum TimeFormat : int
    {

        /// <summary>
        /// Use the milliseconds time format for audio duration, length and position..
        /// </summary>
        Milliseconds = 1,

        /// <summary>
        /// Use the samples time format for audio duration, length and position..
        /// </summary>
        Samples = 2,

        /// <summary>
        /// Use the bytes time format for audio duration, length and position..
        /// </summary>
        Bytes = 4,
    }

    /// <summary>
    ///  Provides the WaveInfo enumeration which contains constants.
    /// </summary>
    public enum WaveInfo
    {
        // Collection of predefined names
        /// <summary>
        /// ArchivalLocation
        /// </summary>
        ArchivalLocation,

        /// <summary>
        /// Artist
        /// </summary>
        Artist,

        /// <summary>
        /// Commissioned
        /// </summary>
        Commissioned,

        /// <summary>
        /// Comments
        /// </summary>
        Comments,

        /// <summary>
        /// Copyright
        /// </summary>
        Copyright,
        
        /// <summary>
        /// CreationDate
        /// </summary>
        CreationDate,

        /// <summary>
        /// Cropped
        /// </summary>
        Cropped,

        /// <summary>
        /// Dimensions
        /// </summary>
        Dimensions,

        /// <summary>
        /// DotsPerInch
        /// </summary>
        DotsPerInch,

        /// <summary>
        /// Engineer
        /// </summary>
        Engineer,

        /// <summary>
        /// Genre
        /// </summary>
        Genre,

        /// <summary>
        /// Keywords
        /// </summary>
        Keywords,

        /// <summary>
        /// Lightness
        /// </summary>
        Lightness,

        /// <summary>
        /// Medium
        /// </summary>
        Medium,

        /// <summary>
        /// Name
        /// </summary>
        Name,

        /// <summary>
        /// PaletteSetting
        /// </summary>
        PaletteSetting,

        /// <summary>
        /// Product
        /// </summary>
        Product,

        /// <summary>
        /// Subject
        /// </summary>
        Subject,

        /// <summary>
        /// Software
        /// </summary>
        Software,

        /// <summary>
        /// Sharpness
        /// </summary>
        Sharpness,

        /// <summary>
        /// Source
        /// </summary>
        Source,

        /// <summary>
        /// SourceForm
        /// </summary>
        SourceForm,

        /// <summary>
        /// Technician
        /// </summary>
        Technician
    }
}
