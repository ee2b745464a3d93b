using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Drawing.Design;

namespace Dalretro.Audio
{	
	/// <summary>
	/// Represents the result of a common high-level dialog box that allows the user to select an WaveFormat.
	/// </summary>
	public class FormatChooseResult
	{
		/// <summary>
		/// A plain holder of the dialog's result values.
		/// </summary>
		String name, formatName;
		IntPtr format;
		int result;

		/// <summary>
		/// Represents a class for Common WaveFormat Dialog result.
		/// </summary>
		/// <param name="result">Result from the common wave format dialog.</param>
		/// <param name="format">The selected format.</param>
		/// <param name="formatTagName">The format's tag name.</param>
		/// <param name="formatName">The format's name.</param>
		public FormatChooseResult (int result, IntPtr format, String formatTagName, String formatName)
		{
			this.result = result;
			// Only the pointer is stored. This class never frees the memory it points to.
			this.format = format;
			this.name = formatTagName;
			this.formatName = formatName;
		}
		/// <summary>
		/// Gets the name of the selected format.
		/// </summary>
		public String FormatName
		{
			get
			{
				return formatName;
			}
		}
		/// <summary>
		/// Gets the name of the format tag.
		/// </summary>
		public String FormatTagName
		{
			get
			{
				return name;
			}
		}
		/// <summary>
		/// Gets the WaveFormat selected in memory.
		/// </summary>
		public IntPtr Format
		{
			get
			{
				return format;
			}
		}
		/// <summary>
		/// Gets the result of the <see cref="FormatChooseDialog"/>.
		/// </summary>
		public int Result{
			get{
				return result;
			}
		}
	}
}
