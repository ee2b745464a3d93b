using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace Dalretro.Windows.Forms.FileControls
{
	/// <summary>
	/// Designer editor of a flags enum: a drop-down list of its named values, checked as the value
	/// has them; the checked values are combined with bitwise OR.
	/// </summary>
	public class FlagsEnumEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			IWindowsFormsEditorService service = provider == null ? null :
				(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null || value == null)
				return value;

			Type type = value.GetType();
			long current = Convert.ToInt64(value);
			using (CheckedListBox list = new CheckedListBox())
			{
				list.CheckOnClick = true;
				list.BorderStyle = BorderStyle.None;
				foreach (object item in Enum.GetValues(type))
				{
					long bits = Convert.ToInt64(item);
					if (bits != 0)
						list.Items.Add(item, (current & bits) == bits);
				}
				service.DropDownControl(list);

				long result = 0;
				foreach (object item in list.CheckedItems)
					result |= Convert.ToInt64(item);
				return Enum.ToObject(type, result);
			}
		}
	}
}
