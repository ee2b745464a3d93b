using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;

namespace Dalretro.Audio
{
    internal class AboutBox : System.Windows.Forms.Form
    {
        /// <summary>
        /// Owns the ToolTip tt, which is created with this container, so disposing components also
        /// disposes the tooltip.
        /// </summary>
        private IContainer components;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.Button btnOk;
        private System.Windows.Forms.Label lblProductName;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblProductNameSmall;
        private System.Windows.Forms.Label lblCopyright;
        private System.Windows.Forms.Label lblDescription;
        private System.Windows.Forms.LinkLabel llSupport;
        private System.Windows.Forms.LinkLabel llTipsAndTricks;
        private System.Windows.Forms.LinkLabel llRegister;
        private System.Windows.Forms.LinkLabel llOverview;
        private System.Windows.Forms.ToolTip tt;
        private System.Windows.Forms.Button btnPurchase;
        private System.Windows.Forms.Label label5;

        /// <summary>
        /// Each page address is used twice: as the tooltip of its link label and as its
        /// Process.Start target. pageRegister is also opened by the purchase button.
        /// </summary>
        const string pageOverview = "http://www.vendor.example/product.aspx?about";
        const string pageRegister = "http://www.vendor.example/product,orders.aspx?about";
        const string pageTipsAndTricks = "http://www.vendor.example/product,tips.aspx?about";
        const string pageSupport = "http://www.vendor.example/product,support.aspx?about";
        protected override void Dispose(bool disposing)
        {
            // components is still null if InitializeComponent never ran. Only a disposing call
            // releases it.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds every control and reads the banner image, the form icon and the boxed label5 text
        /// from the form's resources. Layout stays suspended, and the picture box stays in
        /// BeginInit, until all properties are set, so the form lays out once at the end.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AboutBox));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.lblProductName = new System.Windows.Forms.Label();
            this.lblDescription = new System.Windows.Forms.Label();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.lblProductNameSmall = new System.Windows.Forms.Label();
            this.llSupport = new System.Windows.Forms.LinkLabel();
            this.llTipsAndTricks = new System.Windows.Forms.LinkLabel();
            this.llRegister = new System.Windows.Forms.LinkLabel();
            this.llOverview = new System.Windows.Forms.LinkLabel();
            this.tt = new System.Windows.Forms.ToolTip(this.components);
            this.btnPurchase = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();

            //
            // pictureBox1
            //
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(500, 70);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;

            //
            // btnOk
            //
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(413, 224);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 16;
            this.btnOk.Text = "&OK";

            //
            // lblProductName
            //
            this.lblProductName.AutoSize = true;
            this.lblProductName.BackColor = System.Drawing.Color.White;
            this.lblProductName.Font = new System.Drawing.Font("Tahoma", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblProductName.Location = new System.Drawing.Point(5, 9);
            this.lblProductName.Name = "lblProductName";
            this.lblProductName.Size = new System.Drawing.Size(179, 39);
            this.lblProductName.TabIndex = 2;
            this.lblProductName.Text = "Dalretro.Audio";

            //
            // lblDescription
            //
            this.lblDescription.AutoSize = true;
            this.lblDescription.Location = new System.Drawing.Point(12, 140);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.Size = new System.Drawing.Size(93, 13);
            this.lblDescription.TabIndex = 3;
            this.lblDescription.Text = "All rights reserved.";

            //
            // lblVersion
            //
            this.lblVersion.AutoSize = true;
            this.lblVersion.Location = new System.Drawing.Point(12, 100);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(60, 13);
            this.lblVersion.TabIndex = 4;
            this.lblVersion.Text = "Version 3.0";

            //
            // lblCopyright
            //
            this.lblCopyright.AutoSize = true;
            this.lblCopyright.Location = new System.Drawing.Point(12, 120);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(169, 13);
            this.lblCopyright.TabIndex = 5;
            this.lblCopyright.Text = "Copyright (ñ) 2004-2007 Dalretro.Net";

            //
            // label5
            //
            this.label5.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.label5.Location = new System.Drawing.Point(12, 160);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(476, 56);
            this.label5.TabIndex = 6;
            this.label5.Text = resources.GetString("label5.Text");

            //
            // lblProductNameSmall
            //
            this.lblProductNameSmall.AutoSize = true;
            this.lblProductNameSmall.Location = new System.Drawing.Point(12, 80);
            this.lblProductNameSmall.Name = "lblProductNameSmall";
            this.lblProductNameSmall.Size = new System.Drawing.Size(63, 13);
            this.lblProductNameSmall.TabIndex = 7;
            this.lblProductNameSmall.Text = "Dalretro.Audio";

            //
            // llSupport
            //
            this.llSupport.AutoSize = true;
            this.llSupport.Location = new System.Drawing.Point(309, 140);
            this.llSupport.Name = "llSupport";
            this.llSupport.Size = new System.Drawing.Size(77, 13);
            this.llSupport.TabIndex = 15;
            this.llSupport.TabStop = true;
            this.llSupport.Text = "Support Online";
            this.llSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llSupport_LinkClicked);

            //
            // llTipsAndTricks
            //
            this.llTipsAndTricks.AutoSize = true;
            this.llTipsAndTricks.Location = new System.Drawing.Point(309, 120);
            this.llTipsAndTricks.Name = "llTipsAndTricks";
            this.llTipsAndTricks.Size = new System.Drawing.Size(80, 13);
            this.llTipsAndTricks.TabIndex = 14;
            this.llTipsAndTricks.TabStop = true;
            this.llTipsAndTricks.Text = "Tips and Tricks";
            this.llTipsAndTricks.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llTipsAndTricks_LinkClicked);

            //
            // llRegister
            //
            this.llRegister.AutoSize = true;
            this.llRegister.Location = new System.Drawing.Point(309, 100);
            this.llRegister.Name = "llRegister";
            this.llRegister.Size = new System.Drawing.Size(79, 13);
            this.llRegister.TabIndex = 13;
            this.llRegister.TabStop = true;
            this.llRegister.Text = "Register Online";
            this.llRegister.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llRegister_LinkClicked);

            //
            // llOverview
            //
            this.llOverview.AutoSize = true;
            this.llOverview.Location = new System.Drawing.Point(309, 80);
            this.llOverview.Name = "llOverview";
            this.llOverview.Size = new System.Drawing.Size(85, 13);
            this.llOverview.TabIndex = 12;
            this.llOverview.TabStop = true;
            this.llOverview.Text = "Overview Online";
            this.llOverview.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.llOverview_LinkClicked);

            //
            // btnPurchase
            //
            this.btnPurchase.Location = new System.Drawing.Point(290, 224);
            this.btnPurchase.Name = "btnPurchase";
            this.btnPurchase.Size = new System.Drawing.Size(117, 23);
            this.btnPurchase.TabIndex = 1;
            this.btnPurchase.Text = "Purchase now...";
            this.btnPurchase.UseVisualStyleBackColor = true;
            this.btnPurchase.Click += new System.EventHandler(this.btnPurchase_Click);

            //
            // AboutBox
            //
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(500, 255);
            this.Controls.Add(this.btnPurchase);
            this.Controls.Add(this.llSupport);
            this.Controls.Add(this.llTipsAndTricks);
            this.Controls.Add(this.llRegister);
            this.Controls.Add(this.llOverview);
            this.Controls.Add(this.lblProductNameSmall);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lblDescription);
            this.Controls.Add(this.lblProductName);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.pictureBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutBox";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "* Unregistered version * - This screen is shown only in a unregistered version";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        public AboutBox()
        {
            InitializeComponent();

            // Each Assembly* property reflects over the executing assembly again on every read, so
            // the title lookup runs twice here.
            this.lblProductName.Text = AssemblyTitle;
            this.lblProductNameSmall.Text = AssemblyTitle;
            this.lblVersion.Text = String.Format("Version {0}", AssemblyVersion);
            this.lblCopyright.Text = AssemblyCopyright;
            this.lblDescription.Text = AssemblyDescription;

            // The tooltip shows the same address the link opens, taken from the same constant.
            this.tt.SetToolTip(llOverview, pageOverview);
            this.tt.SetToolTip(llRegister, pageRegister);
            this.tt.SetToolTip(llTipsAndTricks, pageTipsAndTricks);
            this.tt.SetToolTip(llSupport, pageSupport);
        }
        internal static void ShowNagScreen()
        {
        }
        #region Properties
        /// <summary>
        /// Returns the first title attribute when its text is non-empty. If the title is missing or
        /// empty, it falls back to the assembly's file name without extension, so an assembly
        /// loaded from Player.dll shows Player.
        /// </summary>
        public string AssemblyTitle
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                if (attributes.Length > 0)
                {
                    AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                    if (titleAttribute.Title != "")
                    {
                        return titleAttribute.Title;
                    }
                }
                return System.IO.Path.GetFileNameWithoutExtension(Assembly.GetExecutingAssembly().CodeBase);
            }
        }

        public string AssemblyVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }

        /// <summary>
        /// Only the first description attribute is read. If there is none, the result is an empty
        /// string, not null.
        /// </summary>
        public string AssemblyDescription
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string AssemblyProduct
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string AssemblyCopyright
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public string AssemblyCompany
        {
            get
            {
                object[] attributes = Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                if (attributes.Length == 0)
                {
                    return "";
                }
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }
        #endregion

        private void llSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Process.Start is given an address rather than a program path, so the shell's default
            // handler opens it.
            System.Diagnostics.Process.Start(pageSupport);
        }

        private void llRegister_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(pageRegister);
        }

        private void llTipsAndTricks_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(pageTipsAndTricks);
        }

        private void llOverview_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start(pageOverview);
        }

        /// <summary>
        /// Purchasing opens the same page as the Register link.
        /// </summary>
        private void btnPurchase_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(pageRegister);
        }
    }
}
