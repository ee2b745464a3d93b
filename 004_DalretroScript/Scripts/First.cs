using System;
using System.Windows.Forms;

namespace First
{
	/// <summary>
	/// The script that Reload Script compiles: assigns a Resize handler on the form it gets,
	/// which shows the form's new client size in its caption.
	/// </summary>
	public class Test
	{
		public void AssignEvent(Form form)
		{
			form.Resize += new EventHandler(Form_Resize);
		}

		private void Form_Resize(object sender, EventArgs e)
		{
			Form form = (Form)sender;
			form.Text = String.Format("First.Test: {0}x{1}", form.ClientSize.Width, form.ClientSize.Height);
		}
	}
}
