using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides data for the Format event.
	/// </summary>
	[System.ComponentModel.Description("Provides data for the Format event.")]
    [CLSCompliant(true)]
    public class FormatEventArgs : EventArgs
	{
		#region Declarations
		private FormatDetails _FormatDetails;
		/// <summary>
		/// The only mutable state in this object; it carries the listener's decision back to
		/// whoever raised the event.
		/// </summary>
		private bool _Proceed;
		#endregion
		
		#region Constructors
		/// <summary>
		/// The proceed value passed here is only the starting value of the flag; a listener can
		/// overwrite it through Proceed before control returns to the raiser.
		/// </summary>
		public FormatEventArgs(FormatDetails formatDetails, bool proceed)
		{
			_FormatDetails = formatDetails;
			_Proceed = proceed;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets format details.
		/// </summary>
		[System.ComponentModel.Description("Gets format details.")]
		public FormatDetails FormatDetails { get { return _FormatDetails; } }
		/// <summary>
		/// Sets whether to continue enumeration.
		/// </summary>
		[System.ComponentModel.Description("Sets true to continue enumeration or false to stop enumeration.")]
		public bool Proceed { get { return _Proceed; } set { _Proceed = value; } }
		#endregion
	}
}
