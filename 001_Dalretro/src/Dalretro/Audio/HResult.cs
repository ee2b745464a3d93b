/*
 * Holds a few HRESULT values, the facility codes, and MAKE_HRESULT, which packs a severity,
 * facility and code into one HRESULT.
 */
namespace Dalretro.Audio
{
    #region HResult
    public static class HResult
    {
        #region Public Members
        public const int S_OK = 0;
        public const int S_FALSE = 1;
        /// <summary>
        /// 0x80000003 exceeds int.MaxValue, so unchecked keeps the bit pattern as a negative int.
        /// </summary>
        public const int E_INVALIDARG = unchecked((int)0x80000003);
        #endregion
        #region Private Members
        /// <summary>
        /// These are private, so callers of MAKE_HRESULT pass facility numbers directly; SSPI and
        /// SECURITY share the value 9.
        /// </summary>
        private const int FACILITY_WINDOWS = 8;
        private const int FACILITY_WINDOWS_CE = 24;
        private const int FACILITY_URT = 19;
        private const int FACILITY_UMI = 22;
        private const int FACILITY_SXS = 23;
        private const int FACILITY_STORAGE = 3;
        private const int FACILITY_SSPI = 9;
        private const int FACILITY_SCARD = 16;
        private const int FACILITY_SECURITY = 9;
        private const int FACILITY_SETUPAPI = 15;
        private const int FACILITY_RPC = 1;
        private const int FACILITY_WIN32 = 7;
        private const int FACILITY_CONTROL = 10;
        private const int FACILITY_NULL = 0;
        private const int FACILITY_MSMQ = 14;
        private const int FACILITY_MEDIASERVER = 13;
        private const int FACILITY_INTERNET = 12;
        private const int FACILITY_ITF = 4;
        private const int FACILITY_HTTP = 25;
        private const int FACILITY_DPLAY = 21;
        private const int FACILITY_DISPATCH = 2;
        private const int FACILITY_CONFIGURATION = 33;
        private const int FACILITY_COMPLUS = 17;
        private const int FACILITY_CERT = 11;
        private const int FACILITY_BACKGROUNDCOPY = 32;
        private const int FACILITY_ACS = 20;
        private const int FACILITY_AAF = 18;
        #endregion

        #region HRESULTs original macro code
        public static int MAKE_HRESULT(int sev, int fac, int code)
        {
            // Severity lands in bit 31 and facility from bit 16 up: MAKE_HRESULT(1, 7, 5) gives
            // 0x80000000 | 0x70000 | 5 = 0x80070005. Nothing is masked, so only bit 0 of sev
            // survives the shift and a code above 0xFFFF overlaps the facility bits.
            return ((((sev) << 31) | ((fac) << 16)) | (code));
        }

        #endregion
    }    
    #endregion
}
