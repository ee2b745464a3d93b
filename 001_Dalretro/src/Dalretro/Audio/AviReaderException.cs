/*
 * An AudioException subtype holding only a message, so AudioException handlers catch it too.
 */
using System;

namespace Dalretro.Audio
{
    [Serializable]
    public class AviReaderException : AudioException
    {
        public AviReaderException(string message) : base(message)
        {
        }
    }
}
