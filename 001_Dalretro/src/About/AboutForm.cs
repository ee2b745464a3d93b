#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

using Strings;

#endregion

namespace About {
    // About dialogbox
    internal class AboutForm: Form {
        #region Protected Methods

        /// <summary>
        /// The tooltip was created with the components container, so disposing the container here
        /// also releases it. The base call runs after that.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && ((components != null))) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private Methods

        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources =
                new System.ComponentModel.ComponentResourceManager(typeof(AboutForm));
            this.pictureBoxLogo = new System.Windows.Forms.PictureBox();
            this.okButton = new System.Windows.Forms.Button();
            this.labelProductName = new System.Windows.Forms.Label();
            this.labelDescription = new System.Windows.Forms.Label();
            this.labelVersion = new System.Windows.Forms.Label();
            this.labelCopyright = new System.Windows.Forms.Label();
            this.labelInformation = new System.Windows.Forms.Label();
            this.labelProduct = new System.Windows.Forms.Label();
            this.linkLabelHomepage = new System.Windows.Forms.LinkLabel();
            this.linkLabelLicense = new System.Windows.Forms.LinkLabel();
            this.linkLabelSupport = new System.Windows.Forms.LinkLabel();
            this.linkLabelOrdering = new System.Windows.Forms.LinkLabel();
            this.toolTip = new System.Windows.Forms.ToolTip(components);
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBoxLogo)).BeginInit();
            this.SuspendLayout();

            // 
            // pictureBoxLogo
            // 
            this.pictureBoxLogo.Dock = System.Windows.Forms.DockStyle.Top;
            this.pictureBoxLogo.Image = (global::System.Drawing.Image) (resources.GetObject(StringTable.Text191()));
            this.pictureBoxLogo.Location = new System.Drawing.Point(0, 0);
            this.pictureBoxLogo.Name = StringTable.Text192();
            this.pictureBoxLogo.Size = new System.Drawing.Size(500, 70);
            this.pictureBoxLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pictureBoxLogo.TabIndex = 0;
            this.pictureBoxLogo.TabStop = false;

            // 
            // okButton
            // 
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Location = new System.Drawing.Point(413, 224);
            this.okButton.Name = StringTable.Text193();
            this.okButton.Size = new System.Drawing.Size(75, 23);
            this.okButton.TabIndex = 16;
            this.okButton.Text = StringTable.Text194();

            // 
            // labelProductName
            // 
            this.labelProductName.AutoSize = true;
            this.labelProductName.BackColor = System.Drawing.Color.White;
            this.labelProductName.Font =
                new System.Drawing.Font(StringTable.Text195(), 24F, System.Drawing.FontStyle.Regular,
                                        System.Drawing.GraphicsUnit.Point, ((byte) (204)));
            this.labelProductName.Location = new System.Drawing.Point(5, 9);
            this.labelProductName.Name = StringTable.Text196();
            this.labelProductName.Size = new System.Drawing.Size(179, 39);
            this.labelProductName.TabIndex = 2;
            this.labelProductName.Text = StringTable.Text197();

            // 
            // labelDescription
            // 
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(12, 140);
            this.labelDescription.Name = StringTable.Text198();
            this.labelDescription.Size = new System.Drawing.Size(93, 13);
            this.labelDescription.TabIndex = 3;
            this.labelDescription.Text = StringTable.Text199();

            // 
            // labelVersion
            // 
            this.labelVersion.AutoSize = true;
            this.labelVersion.Location = new System.Drawing.Point(12, 100);
            this.labelVersion.Name = StringTable.Text200();
            this.labelVersion.Size = new System.Drawing.Size(60, 13);
            this.labelVersion.TabIndex = 4;
            this.labelVersion.Text = StringTable.Text201();

            // 
            // labelCopyright
            // 
            this.labelCopyright.AutoSize = true;
            this.labelCopyright.Location = new System.Drawing.Point(12, 120);
            this.labelCopyright.Name = StringTable.Text202();
            this.labelCopyright.Size = new System.Drawing.Size(169, 13);
            this.labelCopyright.TabIndex = 5;
            this.labelCopyright.Text = StringTable.Text203();

            // 
            // labelInformation
            // 
            this.labelInformation.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.labelInformation.Location = new System.Drawing.Point(12, 160);
            this.labelInformation.Name = StringTable.Text204();
            this.labelInformation.Size = new System.Drawing.Size(476, 56);
            this.labelInformation.TabIndex = 6;
            this.labelInformation.Text = resources.GetString(StringTable.Text205());

            // 
            // labelProduct
            // 
            this.labelProduct.AutoSize = true;
            this.labelProduct.Location = new System.Drawing.Point(12, 80);
            this.labelProduct.Name = StringTable.Text206();
            this.labelProduct.Size = new System.Drawing.Size(63, 13);
            this.labelProduct.TabIndex = 7;
            this.labelProduct.Text = StringTable.Text197();

            // 
            // linkLabelHomepage
            // 
            this.linkLabelHomepage.AutoSize = true;
            this.linkLabelHomepage.Location = new System.Drawing.Point(309, 140);
            this.linkLabelHomepage.Name = StringTable.Text207();
            this.linkLabelHomepage.Size = new System.Drawing.Size(77, 13);
            this.linkLabelHomepage.TabIndex = 15;
            this.linkLabelHomepage.TabStop = true;
            this.linkLabelHomepage.Text = StringTable.Text208();
            this.linkLabelHomepage.LinkClicked +=
                new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelHomepage_LinkClicked);

            // 
            // linkLabelLicense
            // 
            this.linkLabelLicense.AutoSize = true;
            this.linkLabelLicense.Location = new System.Drawing.Point(309, 120);
            this.linkLabelLicense.Name = StringTable.Text209();
            this.linkLabelLicense.Size = new System.Drawing.Size(80, 13);
            this.linkLabelLicense.TabIndex = 14;
            this.linkLabelLicense.TabStop = true;
            this.linkLabelLicense.Text = StringTable.Text210();
            this.linkLabelLicense.LinkClicked +=
                new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelLicense_LinkClicked);

            // 
            // linkLabelSupport
            // 
            this.linkLabelSupport.AutoSize = true;
            this.linkLabelSupport.Location = new System.Drawing.Point(309, 100);
            this.linkLabelSupport.Name = StringTable.Text211();
            this.linkLabelSupport.Size = new System.Drawing.Size(79, 13);
            this.linkLabelSupport.TabIndex = 13;
            this.linkLabelSupport.TabStop = true;
            this.linkLabelSupport.Text = StringTable.Text212();
            this.linkLabelSupport.LinkClicked +=
                new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelSupport_LinkClicked);

            // 
            // linkLabelOrdering
            // 
            this.linkLabelOrdering.AutoSize = true;
            this.linkLabelOrdering.Location = new System.Drawing.Point(309, 80);
            this.linkLabelOrdering.Name = StringTable.Text213();
            this.linkLabelOrdering.Size = new System.Drawing.Size(85, 13);
            this.linkLabelOrdering.TabIndex = 12;
            this.linkLabelOrdering.TabStop = true;
            this.linkLabelOrdering.Text = StringTable.Text214();
            this.linkLabelOrdering.LinkClicked +=
                new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.LinkLabelOrdering_LinkClicked);

            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(290, 224);
            this.button1.Name = StringTable.Text215();
            this.button1.Size = new System.Drawing.Size(117, 23);
            this.button1.TabIndex = 1;
            this.button1.Text = StringTable.Text216();
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.Button1_Click);

            // 
            // AboutForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(500, 255);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.linkLabelHomepage);
            this.Controls.Add(this.linkLabelLicense);
            this.Controls.Add(this.linkLabelSupport);
            this.Controls.Add(this.linkLabelOrdering);
            this.Controls.Add(this.labelProduct);
            this.Controls.Add(this.labelCopyright);
            this.Controls.Add(this.labelVersion);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.labelProductName);
            this.Controls.Add(this.labelInformation);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.pictureBoxLogo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = (global::System.Drawing.Icon) (resources.GetObject(StringTable.Text217()));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringTable.Text218();
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = StringTable.Text219();
            ((System.ComponentModel.ISupportInitialize) (this.pictureBoxLogo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        #region Fields

        /// <summary>
        /// Created in InitializeComponent; it owns the tooltip, so Dispose releases the tooltip
        /// through it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.PictureBox pictureBoxLogo;
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Label labelProductName;
        private System.Windows.Forms.Label labelVersion;
        private System.Windows.Forms.Label labelProduct;
        private System.Windows.Forms.Label labelCopyright;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.LinkLabel linkLabelHomepage;
        private System.Windows.Forms.LinkLabel linkLabelLicense;
        private System.Windows.Forms.LinkLabel linkLabelSupport;
        private System.Windows.Forms.LinkLabel linkLabelOrdering;
        private System.Windows.Forms.ToolTip toolTip;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label labelInformation;

        #endregion

        #region Constructors

        public AboutForm() {
            this.InitializeComponent();
            // Initialize labels.
            this.labelProductName.Text = this.GetAssemblyTitle();
            this.labelProduct.Text = this.GetAssemblyTitle();
            // StringTable.Text220() serves as a composite format string, with the version as its
            // only argument.
            this.labelVersion.Text = String.Format(StringTable.Text220(), this.GetAssemblyVersion());
            this.labelCopyright.Text = this.GetAssemblyCopyright();
            this.labelDescription.Text = this.GetAssemblyDescription();
            // Tooltips
            this.toolTip.SetToolTip(this.linkLabelOrdering, StringTable.Text221());
            this.toolTip.SetToolTip(this.linkLabelSupport, StringTable.Text222());
            this.toolTip.SetToolTip(this.linkLabelLicense, StringTable.Text223());
            this.toolTip.SetToolTip(this.linkLabelHomepage, StringTable.Text224());
        }

        #endregion

        #region Public Methods

        internal static void DoNothing() {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Returns the first AssemblyTitleAttribute's Title unless it equals StringTable.Text0().
        /// With no attribute, or with that value, it falls back to the file name of the assembly's
        /// CodeBase without its extension, so a CodeBase ending in App.exe gives App.
        /// </summary>
        public string GetAssemblyTitle() {
            object[] attributes =
                Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
            if (attributes.Length > 0) {
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute) attributes[0];
                if (titleAttribute.Title != StringTable.Text0()) {
                    return titleAttribute.Title;
                }
            }
            return
                System.IO.Path.GetFileNameWithoutExtension(
                    Assembly.GetExecutingAssembly().CodeBase);
        }

        /// <summary>
        /// Version.ToString() gives all four parts, as in 1.0.0.0.
        /// </summary>
        public string GetAssemblyVersion() {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        public string GetAssemblyDescription() {
            object[] attributes =
                Assembly.GetExecutingAssembly().GetCustomAttributes(
                    typeof(AssemblyDescriptionAttribute), false);
            if (attributes.Length == 0) {
                return StringTable.Text0();
            }
            return ((AssemblyDescriptionAttribute) attributes[0]).Description;
        }

        public string GetAssemblyProduct() {
            object[] attributes =
                Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute),
                                                                   false);
            if (attributes.Length == 0) {
                return StringTable.Text0();
            }
            return ((AssemblyProductAttribute) attributes[0]).Product;
        }

        public string GetAssemblyCopyright() {
            object[] attributes =
                Assembly.GetExecutingAssembly().GetCustomAttributes(
                    typeof(AssemblyCopyrightAttribute), false);
            if (attributes.Length == 0) {
                return StringTable.Text0();
            }
            return ((AssemblyCopyrightAttribute) attributes[0]).Copyright;
        }

        public string GetAssemblyCompany() {
            object[] attributes =
                Assembly.GetExecutingAssembly().GetCustomAttributes(
                    typeof(AssemblyCompanyAttribute), false);
            if (attributes.Length == 0) {
                return StringTable.Text0();
            }
            return ((AssemblyCompanyAttribute) attributes[0]).Company;
        }

        #endregion

        #region EventHandling

        /// <summary>
        /// Process.Start with a single string hands it to the shell, which opens it with the
        /// handler registered for it. Each link handler starts the same StringTable string that its
        /// link's tooltip shows.
        /// </summary>
        private void LinkLabelHomepage_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start(StringTable.Text224());
        }

        private void LinkLabelSupport_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start(StringTable.Text222());
        }

        private void LinkLabelLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start(StringTable.Text223());
        }

        private void LinkLabelOrdering_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            System.Diagnostics.Process.Start(StringTable.Text221());
        }

        /// <summary>
        /// Starts the same StringTable string as the support link handler.
        /// </summary>
        private void Button1_Click(object sender, EventArgs e) {
            System.Diagnostics.Process.Start(StringTable.Text222());
        }

        #endregion
    }
}
