/*
 * FilterItem pairs a description with a mask; ToString returns the description, so a list control
 * shows it. FilterEditor turns a "description|mask|..." string into grid rows in a modal dialog.
 * When the dialog closes with OK, it joins the rows back into that same string.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;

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
	/// Designer editor of FilterComboBox.Filter: a dialog lists the description and mask pairs, one
	/// per row; OK joins the rows back into the "description|mask|..." form.
	/// </summary>
	public class FilterEditor : UITypeEditor
	{
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Outside a designer there is no editor service, and the value is returned unchanged.
			IWindowsFormsEditorService service = provider == null ? null :
				(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			if (service == null)
				return value;

			using (Form form = new Form())
			{
				DataGridView grid = new DataGridView();
				grid.Dock = DockStyle.Fill;
				grid.Columns.Add("Description", "Description");
				grid.Columns.Add("Mask", "Mask");
				// Convert.ToString turns null into an empty string, which splits into one element
				// and so adds no rows.
				string[] split = Convert.ToString(value).Split('|');
				// Only whole pairs become rows. For example, "Text|*.txt|All" gives one row, and
				// the trailing "All" is dropped.
				for (int i = 0; i + 1 < split.Length; i += 2)
					grid.Rows.Add(split[i], split[i + 1]);

				Button ok = new Button(), cancel = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.Dock = DockStyle.Right;
				cancel.Text = "Cancel";
				cancel.DialogResult = DialogResult.Cancel;
				cancel.Dock = DockStyle.Right;
				Panel buttons = new Panel();
				// The panel is as tall as one button, so the docked buttons fill it exactly.
				buttons.Height = ok.Height;
				buttons.Dock = DockStyle.Bottom;
				buttons.Controls.AddRange(new Control[] { ok, cancel });

				form.Text = "Filter";
				form.Controls.AddRange(new Control[] { grid, buttons });
				form.AcceptButton = ok;
				form.CancelButton = cancel;
				// Cancel or closing the dialog keeps the original string.
				if (service.ShowDialog(form) != DialogResult.OK)
					return value;

				StringBuilder filter = new StringBuilder();
				// The grid's empty new-row placeholder is skipped. A bar goes before every pair
				// but the first: rows (Text, *.txt) and (All, *.*) give "Text|*.txt|All|*.*".
				foreach (DataGridViewRow row in grid.Rows)
					if (!row.IsNewRow)
						filter.Append(filter.Length == 0 ? "" : "|").Append(row.Cells[0].Value).Append('|').Append(row.Cells[1].Value);
				return filter.ToString();
			}
		}
	}
}
