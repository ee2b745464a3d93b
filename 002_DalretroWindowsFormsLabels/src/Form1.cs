using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dalretro.Audio;

namespace Dalretro.Windows.Forms.Labels
{
	/// <summary>
	/// Form, for showing some capabilities for using SolidLabel.
	/// </summary>
	internal partial class Form1 : System.Windows.Forms.Form
	{
		private SolidLabel cl;
		private ImageLabel il;
		private GradientLabel gl;
		private PathGradientLabel pgl;
		private HatchLabel hl;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private System.Windows.Forms.ComboBox comboBox1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;

		public Form1()
		{
 			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Windows Forms needs the single-threaded apartment on the thread that runs the
			// message loop.
			Application.Run(new Form1());
		}

		/// <summary>
		/// Initialize form
		/// </summary>
		private void Form1_Load(object sender, System.EventArgs e)
		{
			// The About box is modal, so the combo is filled only after it is closed.
			AboutBox box = new AboutBox();
			box.ShowDialog();
			FillCombo();
		}

		/// <summary>
		/// Fill Combo items.
		/// </summary>
		private void FillCombo()
		{
			LabelItem item = null;
			Label lbl;
			// Only direct children of the form are scanned, so labels inside containers are not
			// listed. Any Label is added, including plain ones and all subclasses.
			foreach(Control ctrl in Controls)
			{
				lbl = ctrl as Label;
				if (lbl != null)
				{
					item = new LabelItem(lbl);
					comboBox1.Items.Add(item);
				}
			}
		}

		/// <summary>
		/// Combobox selected index change.
		/// </summary>
		private void comboBox1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			object oSelected = comboBox1.SelectedItem;
			// SelectedItem is null when the selection is cleared. Every item is a LabelItem, so
			// the cast holds, and the grid then edits the live label.
			if (oSelected != null)
				propertyGrid1.SelectedObject = (oSelected as LabelItem).Obj;
		}

		/// <summary>
		/// Exit
		/// </summary>
		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			Close();
		}
		
        /// <summary>
        /// Display Form AboutBox
        /// </summary>
		private void menuItem4_Click(object sender, System.EventArgs e)
		{
            AboutBox box = new AboutBox();
            box.ShowDialog();
		}
	}

	/// <summary>Simple wrapper for filling the ComboBox</summary>
	internal class LabelItem
	{
		private object _Obj;
		
		public LabelItem(object o)
		{
			_Obj = o;
		}
		
		public override string ToString()
		{
			// Shows the full type name, so two labels of the same type look the same in the list.
			return _Obj.GetType().ToString();
		}
		
		public object Obj
		{
			get {return _Obj;}
		}
	}
}
