namespace About
{
	internal sealed class ErrorCodes
	{
		/// <summary>
		/// The DMO error codes (dmoerr.h), consecutive, each one higher than the last.
		/// </summary>
		public const int E_InvalidStreamIndex	= -2147220991;
		public const int E_InvalidType		= -2147220990;
		public const int E_TypeNotSet		= -2147220989;
		public const int E_NotAccepting		= -2147220988;
		public const int E_TypeNotAccepted	= -2147220987;
		public const int E_NoMoreItems		= -2147220986;

		private ErrorCodes() {}
	}
}
