/*
 * Owner-drawn list box listing the files in Folder that match Mask, sorted with FileExtComparer,
 * with each entry stored as a DriveItem. Each item is drawn as its text beside its DriveItem
 * Bitmap. Each selection change writes the selected entry's Drive value into a linked TextBox.
 * Changing Folder or Mask rebuilds the list, and FilterComboBox sets Mask this way.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Drawing.Design;

namespace Dalretro.Windows.Forms.FileControls
{
	[ToolboxBitmap(typeof(FileListBox), "Bitmap.FileListBox.bmp")]
	[CLSCompliant(true)]
	public class FileListBox : ListBox
	{
		public FileListBox()
		{
			// Setting Folder here fills the list at construction, before any Mask can be set. The
			// full path's root is c:\ on Windows and the file-system root elsewhere.
			Folder = Path.GetPathRoot(Path.GetFullPath(@"c:\"));
			base.DrawMode = DrawMode.OwnerDrawFixed;
			base.ItemHeight = 16;
		}

		private TextBox _FileEdit=null;

		/// <summary>
		/// Starts as "" so that the constructor's assignment differs and triggers the first fill.
		/// </summary>
		private string _Folder="";

		private string _Mask="*.*";

		[Browsable(false)]
		public override DrawMode DrawMode 
		{
			get {return base.DrawMode;}
			// Any assigned value is ignored, which keeps OnDrawItem in charge of painting.
			set {base.DrawMode = DrawMode.OwnerDrawFixed;}
		}

		///<summary>Specifies the selected directory.</summary>
		[Description("Specifies the selected directory.")]
		public string Folder
		{
			get {return _Folder;}

			set 
			{
				if (_Folder != value) 
				{
					this._Folder = value;
					this.RefreshFileList();
				}
			}
		}
		
		///<summary>Indicates the name of the selected file in the file list box, including the path name.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Indicates the name of the selected file in the file list box, including the path name.")]
		public string FileName
		{
			// Reads Drive from the selected DriveItem. With no selection, or an item of another
			// type, null is passed to WinApi.NullStr.
			get {return WinApi.NullStr((SelectedItem as DriveItem)?.Drive);}
		}

		[Description("Indicates the name of the selected files in the file list box, including the path name.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public string[] FileNames
		{
			get 
			{
				ArrayList fn = new ArrayList();

				foreach(object i in SelectedItems)
					fn.Add(WinApi.NullStr((i as DriveItem)?.Drive));

				return (string[])fn.ToArray(typeof(string));
			}
		}

		///<summary>Limits which files are displayed in the file list box.</summary>
		[Description("Limits which files are displayed in the file list box.")]
		public string Mask
		{
			get {return _Mask;}

			set
			{
				_Mask = value;
				// Refreshes on every assignment, even when the value is unchanged.
				this.RefreshFileList();
			}
		}	

		protected void RefreshFileList()
		{
			Form form = base.FindForm() ;
			Cursor oldCursor = null;

			if (form != null) 
			{
				oldCursor = form.Cursor ;
				form.Cursor = Cursors.WaitCursor;
			}

			base.BeginUpdate();
			try 
			{
				base.Items.Clear();

				try 
				{
					// IO and access errors show a message box and leave the list empty.
					string[] filesAry = Directory.GetFiles(_Folder, _Mask);
					Array.Sort(filesAry, new FileExtComparer());


					foreach (string file in filesAry) 
					{
						DriveItem drvItm = new DriveItem(file, Path.GetFileName(file));

						base.Items.Add(drvItm);
					}
				} 
				catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
				{
					MessageBox.Show(ex.Message , "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

			} 
			finally 
			{
				base.EndUpdate();
				if (form != null)
					form.Cursor = oldCursor;
			}
		}
		

		protected override void OnDrawItem(DrawItemEventArgs e)
		{
			Graphics g = e.Graphics;
			Rectangle itmRect = e.Bounds;
			// The text starts 20 pixels in, leaving room for the icon drawn at Left+1.
			Rectangle strRect = new Rectangle(itmRect.X+20, itmRect.Y, itmRect.Width, itmRect.Height);

			int itemIndex  = e.Index;
			if (itemIndex >= 0) 
			{
				string itmStr = base.Items[itemIndex].ToString();
			
				StringFormat strFormat = new StringFormat();

				strFormat.Alignment = StringAlignment.Near;
				strFormat.LineAlignment = StringAlignment.Center;
				strFormat.FormatFlags = StringFormatFlags.NoWrap ;
				
				// IsSelected
				DrawItemState hilite = e.State & DrawItemState.Selected;
				Bitmap img = (base.Items[itemIndex] as DriveItem).Bitmap;
				
				if (hilite == DrawItemState.Selected)
				{
					// Selected rows get a navy fill, white text and a focus rectangle; other rows
					// get a white fill and black text.
					e.Graphics.FillRectangle(new SolidBrush(Color.Navy), itmRect);
					e.Graphics.DrawString(itmStr, Font, new SolidBrush(Color.White), strRect, strFormat);

					if (img != null) 
						e.Graphics.DrawImage(img, itmRect.Left+1, itmRect.Top);

					e.DrawFocusRectangle();

				}
				else
				{
					e.Graphics.FillRectangle(new SolidBrush(Color.White), itmRect);
					e.Graphics.DrawString(itmStr, Font, new SolidBrush(Color.Black), strRect, strFormat);

					if (img != null) 
						e.Graphics.DrawImage(img, itmRect.Left+1, itmRect.Top);
				}
			}
			base.OnDrawItem(e);
		}

		protected override void OnSelectedIndexChanged(EventArgs e) 
		{
			// The TextBox is updated before SelectedIndexChanged handlers run.
			UpdateFileEdit();
			base.OnSelectedIndexChanged(e);
		}

		// FileEdit
		///<summary>Links the file list box to an edit control that displays the currently selected file.</summary>
		[Description("Links the file list box to an edit control that displays the currently selected file.")]
		public TextBox FileEdit
		{
			get {return _FileEdit;}

			set
			{
				_FileEdit = value;
				// Linking fills the new TextBox with the current selection at once.
				this.UpdateFileEdit();
			}
		}

		protected void UpdateFileEdit()
		{
			if (_FileEdit!=null)
				_FileEdit.Text = this.FileName;
		}		
	}
}
