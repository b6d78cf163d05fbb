/*
 * Shows a fixed-size modal dialog where the user types a serial number and then confirms or
 * cancels. InitializeComponent builds the controls and wires their events. The constructor then
 * takes the security manager from Connect. The OK handler checks the typed text with that manager,
 * stores it if valid, and decides whether the dialog closes or stays open for another try.
 */
namespace FastFormatter.Dialogs
{
	using System;
    using System.Drawing;
    using System.Windows.Forms;

	/// <summary>
	/// Summary description for Activate.
	/// </summary>
    internal class Activate : Form
    {
        /// <summary>
        /// Assigned in the constructor after InitializeComponent, then used by the OK handler both
        /// to test and to store the serial.
        /// </summary>
        private SecurityManager securityManager;
        private TextBox txtSerialNumber;
        private Label label2;
        private LinkLabel linkBuyNow;
        private Button btnOK;
        private Button btnCancel;
        private Label lblSerialNumber;
		private System.ComponentModel.Container components = null;

        private void InitializeComponent()
        { 
            this.lblSerialNumber = new System.Windows.Forms.Label();
            this.txtSerialNumber = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.linkBuyNow = new System.Windows.Forms.LinkLabel();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblSerialNumber
            // 
            this.lblSerialNumber.Location = new System.Drawing.Point(7, 7);
            this.lblSerialNumber.Name = "lblSerialNumber";
            this.lblSerialNumber.Size = new System.Drawing.Size(120, 16);
            this.lblSerialNumber.TabIndex = 0;
            this.lblSerialNumber.Text = "Serial number:";
            this.lblSerialNumber.Click += new System.EventHandler(this.lblSerialNumber_Click);
            // 
            // txtSerialNumber
            // 
            this.txtSerialNumber.Location = new System.Drawing.Point(10, 24);
            this.txtSerialNumber.MaxLength = 30;
            this.txtSerialNumber.Name = "txtSerialNumber";
            this.txtSerialNumber.Size = new System.Drawing.Size(278, 20);
            this.txtSerialNumber.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(7, 56);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(280, 48);
            this.label2.TabIndex = 2;
            this.label2.Text = @"Note: A serial number allows unlimited use of Fast Formatter.You receive a serial number when you buy the product. ";
            // 
            // linkBuyNow
            // 
            this.linkBuyNow.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkBuyNow.Location = new System.Drawing.Point(7, 112);
            this.linkBuyNow.Name = "linkBuyNow";
            this.linkBuyNow.Size = new System.Drawing.Size(248, 23);
            this.linkBuyNow.TabIndex = 3;
            this.linkBuyNow.TabStop = true;
            this.linkBuyNow.Text = "Click here to buy now!";
            this.linkBuyNow.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkBuyNow_LinkClicked);
            // 
            // btnOK
            // 
            this.btnOK.Location = new System.Drawing.Point(120, 144);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new System.EventHandler(this.butOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(212, 144);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // Activate
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(298, 175);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.linkBuyNow);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtSerialNumber);
            this.Controls.Add(this.lblSerialNumber);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Activate";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Activate";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

		public Activate()
		{
            InitializeComponent();
			// Must come after InitializeComponent only for field order; the handlers that use it
			// can fire only once the form is shown.
			securityManager = Connect.AppSecurityManager;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
        protected override void Dispose( bool disposing )
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void linkBuyNow_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
        {
            TechSupport.DisplayBuyNow();
        }

        private void butOK_Click(object sender, System.EventArgs e)
        {
            try
            {
                string serialNumber = txtSerialNumber.Text;
                // Validity is decided by the security manager alone, and the text is stored only
                // inside this branch, so an invalid entry never replaces the current serial.
                if (securityManager.IsValidSerialNumber(serialNumber))
                {
                    securityManager.SerialNumber = serialNumber;
                    // Only a full serial gets the thank-you box; any other accepted type closes
                    // the dialog silently.
                    if (securityManager.SerialType == SerialNumber.SerialType.Full)
                    {
                        string message = string.Format("Your serial number has been accepted. Thank you for purchasing\n");
                        MessageBox.Show(Parent, message, "Fast Formatter", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    // Set here, not on the button: Mono closes a modal form as soon as a button
                    // sets its result, before the Click handler can refuse.
                    DialogResult = DialogResult.OK;
                }
                else
                {
                    string message = "The serial number that you entered, '" + serialNumber +"', is invalid. Please enter a valid serial number or contact us for help.";
                    MessageBox.Show(Parent, message, "Fast Formatter", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    txtSerialNumber.Focus();
                    // None keeps the modal dialog open so the user can correct the entry, with
                    // focus already back in the text box.
                    DialogResult = DialogResult.None;
                }
            }

            catch(Exception exception)
            {
                throw exception;
            }
        }

        private void lblSerialNumber_Click(object sender, System.EventArgs e)
        {
        }
    }
}
