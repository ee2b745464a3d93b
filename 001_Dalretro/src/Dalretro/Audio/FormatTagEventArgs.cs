using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides data for the FormatTag event.
	/// </summary>
	[System.ComponentModel.Description("Provides data for the FormatTag event.")]
    [CLSCompliant(true)]
    public class FormatTagEventArgs : EventArgs
	{
		#region Declarations
		private FormatTagDetails _FormatTagDetails;
		/// <summary>
		/// The one writable field, read back after the event to decide whether to visit further
		/// format tags.
		/// </summary>
		private bool _Proceed;
		#endregion
		
		#region Constructors
		/// <summary>
		/// The details are fixed at construction, while Proceed starts at the given value and may
		/// be reset by any listener to end the enumeration.
		/// </summary>
		public FormatTagEventArgs(FormatTagDetails formatTagDetails, bool proceed)
		{
			_FormatTagDetails = formatTagDetails;
			_Proceed = proceed;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets format tag details.
		/// </summary>
		[System.ComponentModel.Description("Gets format tag details.")]
		public FormatTagDetails FormatTagDetails { get { return _FormatTagDetails; } }
		/// <summary>
		/// Sets whether to continue enumeration.
		/// </summary>
		[System.ComponentModel.Description("Sets true to continue enumeration or false to stop enumeration.")]
		public bool Proceed { get { return _Proceed; } set { _Proceed = value; } }
		#endregion
	}
}
