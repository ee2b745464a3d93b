using System;
using System.Runtime.InteropServices;
using About;

namespace Dalretro.Audio
{
	/// <summary>
	/// Base class for all mixer controls.
	/// </summary>
	public abstract class MixerControl
	{
		/// <summary>
		/// Holds the native control description. ControlId and MultipleItems from it size every
		/// details buffer.
		/// </summary>
		internal NativeDefinitions.MixerControlInfo controlInfo;
		private MixerLine mixerLine;

		internal MixerControl (MixerLine line, NativeDefinitions.MixerControlInfo control)
		{
			this.mixerLine = line;
			this.controlInfo = control;
		}
		/// <summary>
		/// Property that returns the associated MixerLine object
		/// </summary>
		public MixerLine MixerLine {
			get {
				return mixerLine;
			}
		}
		/// <summary>
		/// Property that returns the Mixer Control ID associated with the line
		/// </summary>
		public int MixerID {
			get {
				return mixerLine.MixerID;
			}
		}

		/// <summary>
		/// Property that returns the ControlID of the control
		/// </summary>
		public int ControlID {
			get {
				return controlInfo.ControlId;
			}
		}
		/// <summary>
		/// Gets the short name associated with the control.
		/// </summary>
		public String ShortName {
			get {
				return controlInfo.ShortName;
			}
		}
		/// <summary>
		/// Gets the full name associated with the control.
		/// </summary>
		public String Name {
			get {
				return controlInfo.Name;
			}
		}
		/// <summary>
		/// Sets the value of the control
		/// </summary>
		/// <param name="value">Value to set</param>
		protected virtual void SetValue (Int32 value) 
		{
			// This buffer has room for one Int32 and is freed right after the set call.
			NativeDefinitions.MixerDetails cd = AllocateDetails (1);
			Marshal.WriteInt32 (cd.Details, value);
			int res = NativeDefinitions.MixerSetControlDetails (MixerID, ref cd, 0U);
			Marshal.FreeHGlobal (cd.Details);
		}

		/// <summary>
		/// Gets the value associated with the control
		/// </summary>
		/// <remarks>
		/// The values from the control returned by this method can
		/// be, according to the type of the control:
		/// <list type="table">
		///			<listheader>
		///				<term> Control </term>
		///				<description> Values returned by GetValue</description>
		///			</listheader>
		///			<item>
		///				<term>Bool</term>
		///				<description>0-1</description>
		///			</item>
		///			<item>
		///				<term>List</term>
		///				<description>0-n</description>
		///			</item>
		///			<item>
		///				<term>Slider</term>
		///				<description>Low - High</description>
		///			</item>
		///			<item>
		///				<term>VUMeter</term>
		///				<description>Low - High</description>
		///			</item>
		///			<item>
		///				<term>Peak</term>
		///				<description>Low - High</description>
		///			</item>
		///		</list>
		///		
		/// </remarks>
		/// <returns></returns>
		protected virtual int GetValue () 
		{
			// Reads the first Int32 of a one-channel details buffer and then frees that buffer.
			NativeDefinitions.MixerDetails cd = AllocateDetails (1);
			int res = NativeDefinitions.MixerGetControlDetails (MixerID, ref cd, 0U);
			int value = System.Runtime.InteropServices.Marshal.ReadInt32 (cd.Details);
			Marshal.FreeHGlobal (cd.Details);
			return value;
		}
		/// <summary>
		/// Allocates Channels times 4 bytes of unmanaged memory. For example, 1 element gives 4
		/// bytes. The caller has to FreeHGlobal the Details pointer.
		/// </summary>
		internal NativeDefinitions.MixerDetails AllocateDetails (int elements) 
		{
			NativeDefinitions.MixerDetails mxcd;
            mxcd = default(NativeDefinitions.MixerDetails);
			mxcd.StructSize = (UInt32)Marshal.SizeOf (mxcd);
			mxcd.ControlId = this.controlInfo.ControlId;
			mxcd.SetMultipleItems (this.controlInfo.MultipleItems);
			mxcd.Channels = (uint) elements;
			mxcd.DetailSize = (uint) Marshal.SizeOf (new Int32 ());
			IntPtr pdetails = Marshal.AllocHGlobal ((int)(mxcd.Channels * mxcd.DetailSize));
			mxcd.Details = pdetails;
			return mxcd;
		}
		/// <summary>
		/// Gets or sets the value of the control
		/// </summary>
		public Int32 Value {
			get {
				return GetValue ();
			}
			set {
				SetValue (value);
			}
		}
	}

	/// <summary>
	/// Denotes a list control
	/// </summary>
	public class MixerListControl : MixerControl
	{
		/// <summary>
		/// Filled on the first read of Lines and reused after that.
		/// </summary>
		private MixerLine[] lines = null;

		internal MixerListControl (MixerLine _dad, NativeDefinitions.MixerControlInfo control)
            : base (_dad, control)
		{}
		/// <summary>
		/// Returns the selected value for the list
		/// </summary>
		/// <remarks>
		/// Returns -1 if an error occured
		/// </remarks>
		/// <returns></returns>
		protected override int GetValue () 
		{
			// One Int32 per list item, for example 3 items use 12 bytes. The finally block frees
			// the buffer on every return path.
			NativeDefinitions.MixerDetails mxcd = GetSingleDetails ();
			int res = NativeDefinitions.MixerGetControlDetails (MixerID, ref mxcd, 0U);
			try
			{
				// Returns the index of the first nonzero item. If every item is zero, it returns
				// -1.
				for (int i =0; i < mxcd.GetMultipleItems (); i++) 
				{
					int value = Marshal.ReadInt32 (mxcd.Details, i*4);
					if (value != 0) 
					{
						return i;
					}
				}
				return -1;
			}
			finally
			{
				Marshal.FreeHGlobal (mxcd.Details);
			}
		}
		/// <summary>
		/// Reserves ListTextSize bytes for each list item so GetDetails can read the item text
		/// entries.
		/// </summary>
		private NativeDefinitions.MixerDetails GetDoubleDetails () 
		{
			NativeDefinitions.MixerDetails mxcd;
            mxcd = default(NativeDefinitions.MixerDetails);
			mxcd.StructSize = (uint) Marshal.SizeOf (mxcd);
			mxcd.ControlId = this.controlInfo.ControlId;
			mxcd.SetMultipleItems (this.controlInfo.MultipleItems);
			mxcd.Channels = 1;
			mxcd.DetailSize = (uint) NativeConstants.ListTextSize;
			IntPtr pdetails = Marshal.AllocHGlobal ((int)(mxcd.Channels*mxcd.DetailSize*this.controlInfo.MultipleItems));
			mxcd.Details = pdetails;
			return mxcd;
		}

		/// <summary>
		/// Returns a <see cref="MixerLine"/> array that contains all source <see cref="MixerLine"/>s for this <see cref="DestinationLine"/>.
		/// </summary>
		/// <remarks>
		/// <note>This property is not valid if this <see cref="MixerControl"/> is not a member of a <see cref="DestinationLine"/></note>
		/// </remarks>
		public MixerLine[] Lines {
			get {
				if (lines == null) {
					// This cast throws InvalidCastException when the owning line isn't a
					// DestinationLine.
					MixerLine[] sources = ((DestinationLine)this.MixerLine).Sources;
					NativeDefinitions.MixerDetails dtls = GetDetails();
					this.lines = new MixerLine[dtls.GetMultipleItems ()];
					for (int i=0;i < dtls.GetMultipleItems ();i ++) {
						// Entry i starts at i times ListTextSize bytes from the start of the
						// details block.
						IntPtr ptr =  new IntPtr (dtls.Details.ToInt64 () + (long) NativeConstants.ListTextSize*i);
						NativeDefinitions.MixerListItemInfo lineText = (NativeDefinitions.MixerListItemInfo) Marshal.PtrToStructure (ptr, NativeConstants.ListTextType);
						// A slot stays null when no source line has a matching LineId.
						foreach (MixerLine line in sources) {
							if (line.MixerLineID == lineText.LineId) {
								this.lines[i] = line;
								break;
							}
						}
					}
				}
				return lines;
			}
		}
		/// <summary>
		/// Returns the details for the list
		/// </summary>
		/// <returns></returns>
		private NativeDefinitions.MixerDetails GetDetails() 
		{
			NativeDefinitions.MixerDetails mxcd = GetDoubleDetails();
			int res = NativeDefinitions.MixerGetControlDetails(MixerID,ref mxcd, 1u);
			return mxcd;
		}

		/// <summary>
		/// Sets the value of the list
		/// </summary>
		/// <param name="value">0 - Value, 1 - n</param>
		protected override void SetValue (Int32 value) 
		{
			NativeDefinitions.MixerDetails mxcd = GetSingleDetails();
			// Writes 1 only at the chosen index and 0 everywhere else. An index outside the list
			// therefore clears every item.
			for (int i=0; i < mxcd.GetMultipleItems ();i++) 
			{
				if (i == value) 
				{
					Marshal.WriteInt32 (mxcd.Details,i*4,1);
				} 
				else 
				{
					Marshal.WriteInt32 (mxcd.Details,i*4,0);
				}
			}
			int res = NativeDefinitions.MixerSetControlDetails(MixerID,ref mxcd, 0U);
			Marshal.FreeHGlobal(mxcd.Details);
		}

		/// <summary>
		/// The buffer size is MultipleItems times 4 bytes, one Int32 flag for each list item.
		/// </summary>
		private NativeDefinitions.MixerDetails GetSingleDetails() 
		{
			NativeDefinitions.MixerDetails mxcd;
            mxcd = default(NativeDefinitions.MixerDetails);
			mxcd.StructSize = (uint) Marshal.SizeOf(mxcd);
			mxcd.ControlId = this.controlInfo.ControlId;
			mxcd.SetMultipleItems(this.controlInfo.MultipleItems);
			mxcd.Channels = 1;
			mxcd.DetailSize = (uint) Marshal.SizeOf(new Int32());
			IntPtr pdetails = Marshal.AllocHGlobal((int)(mxcd.Channels * mxcd.DetailSize * this.controlInfo.MultipleItems));
			mxcd.Details = pdetails;
			return mxcd;
		}
	}

	/// <summary>
	/// Denotes a bool control
	/// </summary>
	public class MixerBoolControl : MixerControl
	{
		internal MixerBoolControl (MixerLine _dad, NativeDefinitions.MixerControlInfo control)
            : base (_dad, control)
		{}
	}
}
