using System;
using System.IO;
using Strings;

namespace Dalretro.Audio
{
    /// <summary>
    /// Sox proxy class, convert audio from one format to another.
    /// </summary>
    [CLSCompliant(true)]
    public static class Sox
    {
        /// <summary>
        /// Convert audio from one format to another.
        /// </summary>
        /// <param name="sox">System full path of the sox executable like C:\\progra~1\\sox.exe </param>
        /// <param name="from">Audio file path, convert from</param>
        /// <param name="fromType">Audio type convert from</param>
        /// <param name="to">Stream to convert the audio</param>
        /// <param name="toType">Audio type convert to</param>        
        public static void Convert(String sox, String from, SoxAudioFileType fromType, BinaryWriter to, SoxAudioFileType toType)
        {
            // Input arguments are built from a format template with the type switch and path; the
            // output template then adds the type for the stream target.
            String fromTypeName = SoxType(fromType);
            String cmdLine = String.Format(StringTable.Text30(), fromTypeName, from);
            String toTypeName = SoxType(toType);
            String output = String.Format(StringTable.Text31(), toTypeName);
            // The true flag together with the writer sends the output to the stream rather than to
            // a file.
            AudioCompressionManager.ConvertBySox(sox, cmdLine, output, true, to);

        }

        /// <summary>
        /// Convert audio from one format to another.
        /// </summary>
        /// <param name="sox">System full path of the sox executable like C:\\progra~1\\sox.exe </param>
        /// <param name="to">Stream to convert the audio</param>
        /// <param name="from">Audio file path from</param>
        /// <param name="toType">Audio type convert to</param>        
        public static void Convert(String sox, String from, BinaryWriter to, SoxAudioFileType toType)
        {
            String cmdLine = String.Format(StringTable.Text32(), from);
            String toTypeName = SoxType(toType);
            String output = String.Format(StringTable.Text31(), toTypeName);
            AudioCompressionManager.ConvertBySox(sox, cmdLine, output, true, to);
        }

        /// <summary>
        /// Convert audio from one format to another.
        /// </summary>
        /// <param name="sox">System full path of the sox executable like C:\\progra~1\\sox.exe</param>
        /// <param name="from">Audio file path, convert from</param>
        /// <param name="fromType">Audio type convert from</param>
        /// <param name="to">Audio file path, convert to</param>
        /// <param name="toType">Audio type convert to</param>
        public static void Convert(String sox, String from, SoxAudioFileType fromType, String to, SoxAudioFileType toType)
        {
            String fromTypeName = SoxType(fromType);
            String cmdLine = String.Format(StringTable.Text30(), fromTypeName, from);
            String toTypeName = SoxType(toType);
            String output = String.Format(StringTable.Text30(), toTypeName, to);

            SoxConvert(sox, cmdLine, output);
        }

        /// <summary>
        /// Convert audio from one format to another.
        /// </summary>
        /// <param name="sox">System full path of the sox executable like C:\\progra~1\\sox.exe </param>
        /// <param name="from">Audio file path</param>
        /// <param name="to">Audio file path, convert to</param>
        /// <param name="toType">Audio type convert to</param>
        public static void Convert(String sox, String from, String to, SoxAudioFileType toType)
        {
            String cmdLine = String.Format(StringTable.Text32(), from);
            String toTypeName = SoxType(toType);
            String output = String.Format(StringTable.Text30(), toTypeName, to);

            SoxConvert(sox, cmdLine, output);
        }

        /// <summary>
        /// Convert audio from one format to another.
        /// </summary>
        /// <param name="sox">System full path of the sox executable like C:\\progra~1\\sox.exe </param>
        /// <param name="from">Audio file path, convert from</param>
        /// <param name="to">Audio file path, convert to</param>
        public static void Convert(String sox, String from, String to)
        {
            // With no types given, the formats are left to the tool.
            String cmdLine = String.Format(StringTable.Text32(), from);
            String output = String.Format(StringTable.Text32(), to);
            SoxConvert(sox, cmdLine, output);
        }

        private static string SoxType(SoxAudioFileType type)
        {
            // Types with no case keep this default value.
            string name = StringTable.Text0();
            switch (type)
            {
                case SoxAudioFileType.Aifc:
                    name = StringTable.Text33();
                    break;

                case SoxAudioFileType.Aiff:
                    name = StringTable.Text34();
                    break;

                case SoxAudioFileType.Au:
                    name = StringTable.Text35();
                    break;

                case SoxAudioFileType.Hcom:
                    name = StringTable.Text36();
                    break;

                case SoxAudioFileType.Voc:
                    name = StringTable.Text37();
                    break;

                case SoxAudioFileType.Wav:
                    name = StringTable.Text38();
                    break;

                case SoxAudioFileType.Gsm:
                    name = StringTable.Text39();
                    break;

                case SoxAudioFileType.Lpc10:
                    name = StringTable.Text40();
                    break;
                case SoxAudioFileType.Ogg:
                    name = StringTable.Text41();
                    break;

                case SoxAudioFileType.Wv:
                    name = StringTable.Text42();
                    break;
            }
            return name;
        }

        private static void SoxConvert(String sox, String cmdLine, String dest)
        {
            AudioCompressionManager.ConvertBySox(sox, cmdLine, dest, false, null);
        }
    };
}
