/*
 * Compiles script sources at runtime and runs them from a small test form. The Scriptor takes its
 * references and source files from the "scriptor" section of the application config, through the
 * config options component. The registry, SQL and OleDb option components are created but not
 * attached. Pressing the button compiles the sources and then passes the form to a method in the
 * compiled assembly, while compiler messages are appended to the list box.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace Dalretro.Script
{
	/// <summary>
	/// Summary description for Form1.
	/// </summary>
	class Form1 : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.MainMenu mainMenu1;
		private Scriptor scr;
		private ScriptorOptionsRegistry sor;
		private ScriptorOptionsConfig soc;
		private ScriptorOptionsSql sos;
		private ScriptorOptionsOleDb soo;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListBox listBox1;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel hostedPanel;
		private System.Windows.Forms.Label label1;
        /// <summary>
        /// Required designer variable.
        /// </summary>
		private System.ComponentModel.Container components = null;

		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Disposing the container also disposes the Scriptor and the four option components
			// that InitializeComponent added to it.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Form1));
            this.components = new System.ComponentModel.Container();
            this.scr = new Dalretro.Script.Scriptor();
            this.sor = new Dalretro.Script.ScriptorOptionsRegistry();
            this.soc = new Dalretro.Script.ScriptorOptionsConfig();
            this.sos = new Dalretro.Script.ScriptorOptionsSql();
            this.soo = new Dalretro.Script.ScriptorOptionsOleDb();
            this.components.Add(this.scr);
            this.components.Add(this.sor);
            this.components.Add(this.soc);
            this.components.Add(this.sos);
            this.components.Add(this.soo);
            this.button1 = new System.Windows.Forms.Button();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.listBox1 = new System.Windows.Forms.ListBox();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.hostedPanel = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // scr
            // 
            this.scr.Options = this.soc;
            this.scr.CompilerErrors += new Dalretro.Script.Scriptor.CompilerErrorsEventHandler(this.scr_Errors);
            // 
            // soc
            // 
            this.soc.Section = "scriptor";
            // 
            // button1
            // 
            this.button1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.button1.Location = new System.Drawing.Point(440, 8);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(96, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "Reload Script";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                 this.label1,
                                                                                 this.button1,
                                                                                 this.listBox1});
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 195);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(544, 90);
            this.panel1.TabIndex = 3;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 16);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(100, 16);
            this.label1.TabIndex = 3;
            this.label1.Text = "Compiler errors";
            // 
            // listBox1
            // 
            this.listBox1.Anchor = (System.Windows.Forms.AnchorStyles)(System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right);
            this.listBox1.Location = new System.Drawing.Point(8, 32);
            this.listBox1.Name = "listBox1";
            this.listBox1.Size = new System.Drawing.Size(528, 56);
            this.listBox1.TabIndex = 2;
            // 
            // splitter1
            // 
            this.splitter1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.splitter1.Location = new System.Drawing.Point(0, 192);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(544, 3);
            this.splitter1.TabIndex = 4;
            this.splitter1.TabStop = false;
            // 
            // hostedPanel
            // 
            this.hostedPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.hostedPanel.Name = "hostedPanel";
            this.hostedPanel.Size = new System.Drawing.Size(544, 192);
            this.hostedPanel.TabIndex = 5;
            // 
            // Form1
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(544, 285);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.hostedPanel,
                                                                          this.splitter1,
                                                                          this.panel1});
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu1;
            this.Name = "Form1";
            this.Text = "Dalretro.Scriptor Test";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
        #endregion

        /// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
        static void Main() 
        {
        	// Relative source-file and reference paths read from the config then resolve against
        	// the application folder, not the launch folder.
        	Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        	Application.Run(new Form1());
        }

        private void button1_Click(object sender, System.EventArgs e)
        {
            // ExecuteMethod needs the assembly from a successful compile, so it runs only when no
            // errors were reported.
            if(scr.LoadAndCompile())
            {
                scr.ExecuteMethod("First.Test", "AssignEvent", this);
            }
        }

        private void Form1_Load(object sender, System.EventArgs e)
        {
        }

        private void scr_Errors(object sender, Dalretro.Script.CompilerErrorsEventArgs e)
        {
            foreach(CompilerError ce in e.Errors)
            {
                listBox1.Items.Add(String.Format("{0}, {1}:{2}: {3}",
                    ce.Line,
                    ce.Column,
                    ce.IsWarning,
                    ce.ErrorText
                    ));
            }
        }
    }
}
