namespace Dalretro.Windows.Forms.Controls
{
	internal partial class MainForm
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.si = new Dalretro.Windows.Forms.Controls.SystemIcon();
			this.gc = new Dalretro.Windows.Forms.Controls.GradientControl();
			this.b = new Dalretro.Windows.Forms.Controls.Bevel();
			this.cPanel = new Dalretro.Windows.Forms.Controls.CaptionPanel();
			this.cMonthCalendar = new Dalretro.Windows.Forms.Controls.CaptionMonthCalendar();
			this.cPictureBox = new Dalretro.Windows.Forms.Controls.CaptionPictureBox();
			this.cCheckedListBox = new Dalretro.Windows.Forms.Controls.CaptionCheckedListBox();
			this.SuspendLayout();
			// 
			// si
			// 
			this.si.Location = new System.Drawing.Point(8, 8);
			this.si.Name = "si";
			this.si.Size = new System.Drawing.Size(48, 48);
			this.si.TabIndex = 0;
			this.si.Type = Dalretro.Windows.Forms.Controls.SystemIcon.IconType.Information;
			// 
			// gc
			// 
			this.gc.BackColor = System.Drawing.Color.White;
			this.gc.ForeColor = System.Drawing.Color.Navy;
			this.gc.Location = new System.Drawing.Point(64, 8);
			this.gc.Name = "gc";
			this.gc.Size = new System.Drawing.Size(200, 48);
			this.gc.TabIndex = 1;
			// 
			// b
			// 
			this.b.Location = new System.Drawing.Point(272, 8);
			this.b.Name = "b";
			this.b.Shape = Dalretro.Windows.Forms.Controls.Shape.Frame;
			this.b.Size = new System.Drawing.Size(200, 48);
			this.b.TabIndex = 2;
			// 
			// cPanel
			// 
			this.cPanel.Location = new System.Drawing.Point(8, 64);
			this.cPanel.Name = "cPanel";
			this.cPanel.ShowCaption = true;
			this.cPanel.Caption = "CaptionPanel";
			this.cPanel.Size = new System.Drawing.Size(224, 160);
			this.cPanel.TabIndex = 3;
			// 
			// cMonthCalendar
			// 
			this.cMonthCalendar.Location = new System.Drawing.Point(240, 64);
			this.cMonthCalendar.Name = "cMonthCalendar";
			this.cMonthCalendar.ShowCaption = true;
			this.cMonthCalendar.Caption = "CaptionMonthCalendar";
			this.cMonthCalendar.TabIndex = 4;
			// 
			// cPictureBox
			// 
			this.cPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.cPictureBox.Location = new System.Drawing.Point(8, 232);
			this.cPictureBox.Name = "cPictureBox";
			this.cPictureBox.ShowCaption = true;
			this.cPictureBox.Caption = "CaptionPictureBox";
			this.cPictureBox.Size = new System.Drawing.Size(224, 120);
			this.cPictureBox.TabIndex = 5;
			// 
			// cCheckedListBox
			// 
			this.cCheckedListBox.Items.AddRange(new object[] {
				"First",
				"Second",
				"Third"});
			this.cCheckedListBox.Location = new System.Drawing.Point(240, 232);
			this.cCheckedListBox.Name = "cCheckedListBox";
			this.cCheckedListBox.ShowCaption = true;
			this.cCheckedListBox.Caption = "CaptionCheckedListBox";
			this.cCheckedListBox.Size = new System.Drawing.Size(232, 120);
			this.cCheckedListBox.TabIndex = 6;
			// 
			// MainForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(480, 360);
			this.Controls.Add(this.cCheckedListBox);
			this.Controls.Add(this.cPictureBox);
			this.Controls.Add(this.cMonthCalendar);
			this.Controls.Add(this.cPanel);
			this.Controls.Add(this.b);
			this.Controls.Add(this.gc);
			this.Controls.Add(this.si);
			this.Name = "MainForm";
			this.Text = "Controls";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
