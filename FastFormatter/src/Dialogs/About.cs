using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;


namespace FastFormatter.Dialogs
{
    internal class About : System.Windows.Forms.Form
    {
        private System.Windows.Forms.PictureBox picIcon;
        private System.Windows.Forms.Label lblAppName;
        private System.Windows.Forms.Label Label;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.LinkLabel linkEmailSupport;
        private System.Windows.Forms.LinkLabel linkWebHome;
        private System.Windows.Forms.Label lblVersion;
        private System.Windows.Forms.Label lblSerialNumber;
        private System.Windows.Forms.Label lblCopyright;
        private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.picIcon = new System.Windows.Forms.PictureBox();
            this.lblAppName = new System.Windows.Forms.Label();
            this.Label = new System.Windows.Forms.Label();
            this.lblCopyright = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.linkWebHome = new System.Windows.Forms.LinkLabel();
            this.linkEmailSupport = new System.Windows.Forms.LinkLabel();
            this.lblVersion = new System.Windows.Forms.Label();
            this.lblSerialNumber = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // picIcon
            // 
            this.picIcon.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.picIcon.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.picIcon.ErrorImage = null;
            this.picIcon.Image = ((System.Drawing.Image)(resources.GetObject("picIcon.Image")));
            this.picIcon.Location = new System.Drawing.Point(7, 11);
            this.picIcon.Name = "picIcon";
            this.picIcon.Size = new System.Drawing.Size(72, 72);
            this.picIcon.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picIcon.TabIndex = 0;
            this.picIcon.TabStop = false;
            // 
            // lblAppName
            // 
            this.lblAppName.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblAppName.Location = new System.Drawing.Point(85, 11);
            this.lblAppName.Name = "lblAppName";
            this.lblAppName.Size = new System.Drawing.Size(290, 32);
            this.lblAppName.TabIndex = 1;
            this.lblAppName.Text = "[AppName]";
            // 
            // Label
            // 
            this.Label.Location = new System.Drawing.Point(7, 96);
            this.Label.Name = "Label";
            this.Label.Size = new System.Drawing.Size(71, 23);
            this.Label.TabIndex = 2;
            this.Label.Text = "Version:";
            // 
            // lblCopyright
            // 
            this.lblCopyright.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lblCopyright.Location = new System.Drawing.Point(89, 50);
            this.lblCopyright.Name = "lblCopyright";
            this.lblCopyright.Size = new System.Drawing.Size(290, 23);
            this.lblCopyright.TabIndex = 3;
            this.lblCopyright.Text = "[Copyright]";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(7, 119);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(83, 23);
            this.label2.TabIndex = 4;
            this.label2.Text = "Serial number:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(7, 156);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(83, 23);
            this.label3.TabIndex = 5;
            this.label3.Text = "Home page:";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(7, 180);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(83, 23);
            this.label4.TabIndex = 6;
            this.label4.Text = "Email support:";
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(304, 200);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.butOK_Click);
            // 
            // linkWebHome
            // 
            this.linkWebHome.Location = new System.Drawing.Point(89, 156);
            this.linkWebHome.Name = "linkWebHome";
            this.linkWebHome.Size = new System.Drawing.Size(290, 24);
            this.linkWebHome.TabIndex = 8;
            this.linkWebHome.TabStop = true;
            this.linkWebHome.Text = "[WebHome]";
            this.linkWebHome.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkWebHome_LinkClicked);
            // 
            // linkEmailSupport
            // 
            this.linkEmailSupport.Location = new System.Drawing.Point(89, 180);
            this.linkEmailSupport.Name = "linkEmailSupport";
            this.linkEmailSupport.Size = new System.Drawing.Size(290, 19);
            this.linkEmailSupport.TabIndex = 9;
            this.linkEmailSupport.TabStop = true;
            this.linkEmailSupport.Text = "[SupportEmailAddress]";
            this.linkEmailSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkEmailSupport_LinkClicked);
            // 
            // lblVersion
            // 
            this.lblVersion.Location = new System.Drawing.Point(89, 96);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(290, 23);
            this.lblVersion.TabIndex = 10;
            this.lblVersion.Text = "[Version]";
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.Location = new System.Drawing.Point(89, 119);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new System.Drawing.Size(290, 33);
            this.lblSerialNumber.TabIndex = 11;
            this.lblSerialNumber.Text = "(Pre-release)";
            // 
            // About
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(391, 233);
            this.Controls.Add(this.lblSerialNumber);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.linkEmailSupport);
            this.Controls.Add(this.linkWebHome);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.lblCopyright);
            this.Controls.Add(this.Label);
            this.Controls.Add(this.lblAppName);
            this.Controls.Add(this.picIcon);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "About [AppName]";
            ((System.ComponentModel.ISupportInitialize)(this.picIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }


        /// <summary>
        /// InitializeComponent must run first, since it creates the labels that are filled below.
        /// The title keeps its "About " prefix because only the "[AppName]" placeholder is
        /// replaced.
        /// </summary>
        public About()
        {
            InitializeComponent();

            // set About title text
            this.Text = this.Text.Replace("[AppName]", "Fast Formatter");
            this.lblAppName.Text = "Fast Formatter";

            // set copyright
            this.lblCopyright.Text = "Copyright (c) 2006 Northwind Tools, Inc.";

            // set version
            this.lblVersion.Text = Connect.VersionInfo;

            // Set serial number (trial or prerelease info)
            if (Connect.Prerelease == true)
            {   // display prerelease version
                this.lblSerialNumber.Text = "Prerelease (beta)";
            }
            else    // display trial version info
            {
                // For a release build, a registered serial number is shown on one line with the
                // trial text below it. Without one, only the trial text appears.
                SecurityManager securityManager = Connect.AppSecurityManager;
                if (securityManager.SerialNumber != null)
                {   // get existing serial number
                    lblSerialNumber.Text = String.Format(securityManager.SerialNumber
                        + "\n" + Connect.TrialInfo);
                }
                else
                {   // use standard message
                    lblSerialNumber.Text = Connect.TrialInfo;
                }
            }

            // Set home page link label
            this.linkWebHome.Text = "www.vendor.example";

            // Set email support link label
            this.linkEmailSupport.Text = "support@vendor.example";
        }


        /// <summary>
        /// Disposes the component container if one exists, then lets the base form release its
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        #region Events

        private void linkWebHome_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // display web page
            TechSupport.DisplayWebHome();
        }


        private void linkEmailSupport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            // send email to support
            TechSupport.DisplaySupportEmail();
        }


        /// <summary>
        /// btnOK also carries DialogResult.OK, so a modal caller sees OK when the dialog closes
        /// this way.
        /// </summary>
        private void butOK_Click(object sender, System.EventArgs e)
        {
            Close();
        }

        #endregion // events
    }
}
