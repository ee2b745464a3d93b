namespace Dalretro.Windows.Forms.Labels
{
	internal partial class Form1
	{
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cl = new Dalretro.Windows.Forms.Labels.SolidLabel();
			this.il = new Dalretro.Windows.Forms.Labels.ImageLabel();
			this.gl = new Dalretro.Windows.Forms.Labels.GradientLabel();
			this.pgl = new Dalretro.Windows.Forms.Labels.PathGradientLabel();
			this.hl = new Dalretro.Windows.Forms.Labels.HatchLabel();
			this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
			this.comboBox1 = new System.Windows.Forms.ComboBox();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// cl
			// 
			this.cl.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Bold);
			this.cl.Location = new System.Drawing.Point(8, 8);
			this.cl.Name = "cl";
			this.cl.Size = new System.Drawing.Size(280, 48);
			this.cl.TabIndex = 0;
			this.cl.Text = "SolidLabel";
			// 
			// il
			// 
			this.il.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Bold);
			this.il.Location = new System.Drawing.Point(8, 64);
			this.il.Name = "il";
			this.il.Size = new System.Drawing.Size(280, 48);
			this.il.TabIndex = 1;
			this.il.Text = "ImageLabel";
			// 
			// gl
			// 
			this.gl.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Bold);
			this.gl.Location = new System.Drawing.Point(8, 120);
			this.gl.Name = "gl";
			this.gl.Size = new System.Drawing.Size(280, 48);
			this.gl.TabIndex = 2;
			this.gl.Text = "GradientLabel";
			// 
			// pgl
			// 
			this.pgl.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Bold);
			this.pgl.Location = new System.Drawing.Point(8, 176);
			this.pgl.Name = "pgl";
			this.pgl.Size = new System.Drawing.Size(280, 48);
			this.pgl.TabIndex = 3;
			this.pgl.Text = "PathGradientLabel";
			// 
			// hl
			// 
			this.hl.Font = new System.Drawing.Font("Arial", 24F, System.Drawing.FontStyle.Bold);
			this.hl.Location = new System.Drawing.Point(8, 232);
			this.hl.Name = "hl";
			this.hl.Size = new System.Drawing.Size(280, 48);
			this.hl.TabIndex = 4;
			this.hl.Text = "HatchLabel";
			// 
			// comboBox1
			// 
			this.comboBox1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox1.Location = new System.Drawing.Point(296, 8);
			this.comboBox1.Name = "comboBox1";
			this.comboBox1.Size = new System.Drawing.Size(288, 21);
			this.comboBox1.TabIndex = 5;
			this.comboBox1.SelectedIndexChanged += new System.EventHandler(this.comboBox1_SelectedIndexChanged);
			// 
			// propertyGrid1
			// 
			this.propertyGrid1.Location = new System.Drawing.Point(296, 36);
			this.propertyGrid1.Name = "propertyGrid1";
			this.propertyGrid1.Size = new System.Drawing.Size(288, 244);
			this.propertyGrid1.TabIndex = 6;
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItem1,
				this.menuItem3});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItem2});
			this.menuItem1.Text = "&File";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "E&xit";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.menuItem4});
			this.menuItem3.Text = "&Help";
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 0;
			this.menuItem4.Text = "&About";
			this.menuItem4.Click += new System.EventHandler(this.menuItem4_Click);
			// 
			// Form1
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(592, 288);
			this.Controls.Add(this.propertyGrid1);
			this.Controls.Add(this.comboBox1);
			this.Controls.Add(this.hl);
			this.Controls.Add(this.pgl);
			this.Controls.Add(this.gl);
			this.Controls.Add(this.il);
			this.Controls.Add(this.cl);
			this.Menu = this.mainMenu1;
			this.Name = "Form1";
			this.Text = "Labels";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
