using System;

namespace Dalretro.Audio
{
	/// <summary>
	/// Provides data for the Driver event.
	/// </summary>
	[System.ComponentModel.Description("Provides data for the Driver event.")]
    [CLSCompliant(true)]
    public class DriverEventArgs : EventArgs
	{
		#region Declarations
		private DriverDetails _DriverDetails;
		/// <summary>
		/// Mutable so one event object can report back whether the driver walk should go on.
		/// </summary>
		private bool _Proceed;
		#endregion
		
		#region Constructors
		/// <summary>
		/// The details are held as given and exposed read-only; Proceed starts at the value passed
		/// in and only a listener's set changes it.
		/// </summary>
		public DriverEventArgs(DriverDetails driverDetails, bool proceed)
		{
			_DriverDetails = driverDetails;
			_Proceed = proceed;
		}
		#endregion
		
		#region Properties
		/// <summary>
		/// Gets driver details.
		/// </summary>
		[System.ComponentModel.Description("Gets driver details.")]
		public DriverDetails DriverDetails { get { return _DriverDetails; } }
		/// <summary>
		/// Sets whether to continue enumeration.
		/// </summary>
		[System.ComponentModel.Description("Sets true to continue enumeration or false to stop enumeration.")]
		public bool Proceed { get { return _Proceed; } set { _Proceed = value; } }
		#endregion
	}
}
