/*
 * Holds the HRESULT codes that DMO calls return for stream and media type failures, as signed ints
 * so they compare directly with returned values. The private constructor blocks instances.
 */
namespace Dalretro.Audio
{
    internal sealed class DmoResults
    {
        //dmoerr.h
        // Stream-related errors
        public const int E_InvalidStreamIndex = unchecked((int)0x80040201);

        public const int E_InvalidType = unchecked((int)0x80040202);

        public const int E_TypeNotSet = unchecked((int)0x80040203);

        public const int E_NotAccepting = unchecked((int)0x80040204);

        public const int E_TypeNotAccepted = unchecked((int)0x80040205);

        public const int E_NoMoreItems = unchecked((int)0x80040206);

        private DmoResults()
        {
        }
    }
}
