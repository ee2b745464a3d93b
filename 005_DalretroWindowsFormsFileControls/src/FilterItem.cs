using System;
using System.Drawing.Design;

namespace Dalretro.Windows.Forms.FileControls
{
	/// <summary>
	/// One entry of a filter string: the description shown and its mask.
	/// </summary>
	public class FilterItem
	{
		private string _Description;
		private string _Filter;

		public FilterItem(string description, string mask)
		{
			_Description = description;
			_Filter = mask;
		}

		public string Filter
		{
			get {return _Filter;}
		}

		public override string ToString()
		{
			return _Description;
		}
	}

	/// <summary>
	/// Designer editor of FilterComboBox.Filter; the filter string is edited as text.
	/// </summary>
	public class FilterEditor : UITypeEditor
	{
	}
}
