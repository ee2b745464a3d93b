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
            String s = SoxType(fromType);
            String cmdLine = String.Format(StringTable.Text30(), s, from);
            String e = SoxType(toType);
            String temp = String.Format(StringTable.Text31(), e);
            // The true flag together with the writer sends the output to the stream rather than to
            // a file.
            AudioCompressionManager.ConvertBySox(sox, cmdLine, temp, true, to);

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
            String e = SoxType(toType);
            String temp = String.Format(StringTable.Text31(), e);
            AudioCompressionManager.ConvertBySox(sox, cmdLine, temp, true, to);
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
            String e = SoxType(fromType);
            String cmdLine = String.Format(StringTable.Text30(), e, from);
            String e1 = SoxType(toType);
            String e1abcd = String.Format(StringTable.Text30(), e1, to);

            SoxConvert(sox, cmdLine, e1abcd);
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
            String e1 = SoxType(toType);
            String temp1 = String.Format(StringTable.Text30(), e1, to);

            SoxConvert(sox, cmdLine, temp1);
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
            String temp = String.Format(StringTable.Text32(), to);
            SoxConvert(sox, cmdLine, temp);
        }

        private static string SoxType(SoxAudioFileType a)
        {
            // Types with no case keep this default value.
            string b = StringTable.Text0();
            switch (a)
            {
                case SoxAudioFileType.Aifc:
                    b = StringTable.Text33();
                    break;

                case SoxAudioFileType.Aiff:
                    b = StringTable.Text34();
                    break;

                case SoxAudioFileType.Au:
                    b = StringTable.Text35();
                    break;

                case SoxAudioFileType.Hcom:
                    b = StringTable.Text36();
                    break;

                case SoxAudioFileType.Voc:
                    b = StringTable.Text37();
                    break;

                case SoxAudioFileType.Wav:
                    b = StringTable.Text38();
                    break;

                case SoxAudioFileType.Gsm:
                    b = StringTable.Text39();
                    break;

                case SoxAudioFileType.Lpc10:
                    b = StringTable.Text40();
                    break;
                case SoxAudioFileType.Ogg:
                    b = StringTable.Text41();
                    break;

                case SoxAudioFileType.Wv:
                    b = StringTable.Text42();
                    break;
            }
            return b;
        }

        private static void SoxConvert(String sox, String cmdLine, String dest)
        {
            AudioCompressionManager.ConvertBySox(sox, cmdLine, dest, false, null);
        }
    };
}
