/*
 * Turns Filter, a string of alternating description|mask pairs, into drop-down entries. Picking an
 * entry sets Mask and pushes it to a linked FileListBox and ExplorerListView.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;

namespace Dalretro.Windows.Forms.FileControls
{
	[CLSCompliant(true)]
	[ToolboxBitmap(typeof(FilterComboBox), "Bitmap.FilterComboBox.bmp")]
	public class FilterComboBox : ComboBox
	{
		public FilterComboBox()
		{
			base.DropDownStyle = ComboBoxStyle.DropDownList;
			// Fills the entries from the default Filter, but selects none, so Mask stays "*.*"
			// until the user picks.
			RefreshMaskList();
		}

		//FileList
		private FileListBox _FileList=null;

		///<summary>Links the filter combo box to a file list box control.</summary>
		[Description("Links the filter combo box to a file list box control.")]
		public FileListBox FileList
		{
			get {return _FileList;}
			set
			{
				_FileList = value;
				UpdateFileList();
			}
		}

		//Mask
		private string _Mask="*.*";

		///<summary>Specifies the mask associated with the string selected in the filter combo box.</summary>
		[Description("Specifies the mask associated with the string selected in the filter combo box.")]
		public string Mask
		{
			// Read-only: only a selection in the drop-down changes it.
			get {return _Mask;}
		}

		protected void UpdateFileList()
		{
			if (_FileList != null)
				_FileList.Mask = _Mask;
		}

		private string _Filter = "All files (*.*)|*.*";

		///<summary>Contains all the file masks displayed in the filter combo box.</summary>
		[Description("Contains all the file masks displayed in the filter combo box.")]
		[Editor(typeof(FilterEditor), typeof(UITypeEditor))]
		public string Filter
		{
			get {return _Filter;}
			set
			{
				_Filter = value;
				RefreshMaskList();
			}
		}

		protected void RefreshMaskList()
		{
			
			base.BeginUpdate();
			try 
			{
				base.Items.Clear();

				// Pairs are taken in order: "Text (*.txt)|*.txt|All (*.*)|*.*" gives two entries,
				// and a trailing description with no mask is dropped.
				string[] split = _Filter.Split('|');
				int i=0;
				string[] str = new string[2];

				foreach (string s in split) 
				{
					str[i]=s; 
					i++;

					if (i > 1) 
					{
						FilterItem filterItem = new FilterItem(str[0], str[1]);
						base.Items.Add(filterItem);
						
						str[0]="";
						str[1]="";
						i=0;
					}
				}


				
			} 
			finally 
			{
				base.EndUpdate();
			}
		}
		
		protected override void OnSelectedIndexChanged(EventArgs e)
		{
			// The base call raises SelectedIndexChanged first, so those handlers still read the
			// previous Mask.
			base.OnSelectedIndexChanged (e);

			FilterItem FItem = base.SelectedItem as FilterItem;
			if (FItem != null)
			{
				_Mask = FItem.Filter;
				UpdateFileList();
				UpdateExplorerList();
			}
		}

		//ExplorerList
		private ExplorerListView _ExplorerList=null;

		///<summary>Links the filter combo box to a explorer list view control.</summary>
		[Description("Links the filter combo box to a explorer list view control.")]
		public ExplorerListView ExplorerList
		{
			get {return _ExplorerList;}
			set
			{
				_ExplorerList = value;
				UpdateExplorerList();
			}
		}

		protected void UpdateExplorerList()
		{
			if (_ExplorerList!=null)
				_ExplorerList.Mask = _Mask;
		}
	}
}
