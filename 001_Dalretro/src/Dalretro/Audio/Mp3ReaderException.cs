/*
 * An AudioException subtype holding only a message, so AudioException handlers catch it too.
 */
using System;

namespace Dalretro.Audio
{
    [Serializable]
    public class Mp3ReaderException : AudioException
    {
        public Mp3ReaderException(string message) : base(message)
        {
        }
    }
}
