using System;
using System.ComponentModel;

using Strings;

namespace Dalretro.Audio
{
	/// <summary>
	/// The DriverDetails structure describes the features of an ACM driver.
	/// </summary>
	[CLSCompliant(true)]
	[Description("The DriverDetails structure describes the features of an ACM driver.")]
	public struct DriverDetails : System.IComparable
	{
		int System.IComparable.CompareTo(object obj)
		{
			// Anything that is not a DriverDetails compares as equal (0) instead of throwing.
			if ( obj is DriverDetails )
			{
				DriverDetails fd = (DriverDetails)obj;
				// Sorting is by ShortName. A null ShortName on this instance throws a
				// NullReferenceException.
				return this.ShortName.CompareTo(fd.ShortName);
			} 
			return 0;
		}

		/// <summary>
		/// Get the driver name
		/// </summary>
		public override string ToString()
		{
			// ToString returns ShortName so lists and combo boxes show the short driver name.
			return ShortName;
		}
		/// <summary>
		/// Version of the ACM for which this driver was compiled. 
		/// The version number is a hexadecimal number in the format 
		/// 0xAABBCCCC, where AA is the major version number, BB is the minor version number, 
		/// and CCCC is the build number. The version parts (major, minor, and build) 
		/// should be displayed as decimal numbers.
		/// </summary>
		[Description("Version of the ACM for which this driver was compiled. The version number is a hexadecimal number in the format 0xAABBCCCC, where AA is the major version number, BB is the minor version number, and CCCC is the build number. The version parts (major, minor, and build) should be displayed as decimal numbers.")]
		public int Acm;

		/// <summary>
		/// Version of the driver.
		/// </summary>
		[Description("Version of the driver.")]
		public string DriverVersion;
		
		/// <summary>
		/// Support flags for the driver.
		/// </summary>
		[Description("Support flags for the driver.")]
		public int Support;

		/// <summary>
		/// Number of unique format tags supported by this driver.
		/// </summary>
		[Description("Number of unique format tags supported by this driver.")]
		public int FormatTags;
		
		/// <summary>
		/// Number of unique filter tags supported by this driver.
		/// </summary>
		[Description("Number of unique filter tags supported by this driver.")]
		public int FilterTags;
		
		/// <summary>
		/// Handle to a custom icon for this driver. This member can be 0.
		/// </summary>
		[Description("Handle to a custom icon for this driver. This member can be 0.")]
		public IntPtr Icon;
		
		/// <summary>
		/// String that describes the short name of the driver.
		/// </summary>
		[Description("String that describes the short name of the driver.")]
		public string ShortName;
		
		/// <summary>
		/// String that describes the full name of the driver.
		/// </summary>
		[Description("String that describes the full name of the driver.")]
		public string LongName;
		
		/// <summary>
		/// String that provides copyright information for the driver.
		/// </summary>
		[Description("String that provides copyright information for the driver.")]
		public string Copyright;

		/// <summary>
		/// String that provides special licensing information for the driver.
		/// </summary>
		[Description("String that provides special licensing information for the driver.")]
		public string Licensing;
		
		/// <summary>
		/// String that provides special feature information for the driver.
		/// </summary>
		[Description("String that provides special feature information for the driver.")]
		public string Features;

		public int Driver;
	}
}
