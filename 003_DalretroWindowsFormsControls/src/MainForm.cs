/*
 * Declares a form that holds some of the library's controls as fields, and supplies the entry
 * point that runs it.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Dalretro.Windows.Forms.Controls
{
	internal partial class MainForm : System.Windows.Forms.Form
	{
		private SystemIcon	si;
		private GradientControl gc;
		private Bevel	b;

		private CaptionPanel cPanel;	
		private CaptionMonthCalendar cMonthCalendar;
		private CaptionPictureBox cPictureBox;
		private CaptionCheckedListBox cCheckedListBox;

		private System.ComponentModel.Container	components = null;

		public MainForm() => InitializeComponent();

		/// <summary>
		/// The components container is disposed only when disposing is true, and before the base
		/// form disposes itself.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
				components.Dispose();
			base.Dispose( disposing );
		}

		/// <summary>
		/// Windows Forms requires the UI thread to run in a single-threaded apartment.
		/// </summary>
		[STAThread]
		static void Main() => Application.Run( new MainForm() );
	}
}
