/*
 * Exception that carries a numeric error code with its message.
 */
using System;

namespace Dalretro.Audio
{
	[Serializable]
	public class SoxException : Exception
	{
		private int code;

		public SoxException(int code, string message) 
			: base(message)
		{
			this.code = code;
		}

		public int Code
		{
			get { return code; }
		}

	}
}
