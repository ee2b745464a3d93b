namespace About
{
	internal sealed class ErrorCodes
	{
		/// <summary>
		/// These are consecutive codes, each one higher than the last, used as error status values.
		/// </summary>
		public const int StatusCodeOne		= -2147220991;
		public const int StatusCodeTwo		= -2147220990;
		public const int StatusCodeThree	= -2147220989;
		public const int StatusCodeFour		= -2147220988;
		public const int StatusCodeFive		= -2147220987;
		public const int StatusCodeSix		= -2147220986;

		private ErrorCodes() {}
	}
}
