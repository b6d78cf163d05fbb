/*
 * Builds the dialog's controls, then has CommandLineProcessor.AddProjects fill
 * Settings.ProjectArray and lists those projects in the same order, with the four header options
 * copied from Settings. Pressing Format copies the options back to Settings and checks the regular
 * expression. It then stores the active file name and the checked list positions in Settings and
 * starts a Formatter, whose status events move the progress bar and add to the log. Settings is
 * the state shared with the formatter, and the checked positions match Settings.ProjectArray only
 * because the list keeps that array's order.
 */
namespace FastFormatter.Dialogs
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using EnvDTE;
    using EnvDTE80;

    /// <summary>
    /// Formats the checked projects of the open solution with the header options shown from
    /// Settings, and shows the formatter's progress on a bar and in a log.
    /// </summary>
    internal class FormatDialog : Form
    {
        #region Fields
        private DTE2 applicationObject;
        private Label lblProjects;
        private CheckedListBox lstProjects;
        private Label lblHeader;
        private TextBox txtHeader;
        private CheckBox chkInsertHeader;
        private Label lblRegularExpression;
        private TextBox txtRegularExpression;
        private CheckBox chkUseRegularExpression;
        private ProgressBar progressBar;
        private TextBox txtLog;
        private Button btnFormat;
        private Button btnHelp;
        private Button btnClose;
        /// <summary>
        /// Stays null, because InitializeComponent creates no components; Dispose checks for that.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        private void InitializeComponent()
        {
            this.lblProjects = new System.Windows.Forms.Label();
            this.lstProjects = new System.Windows.Forms.CheckedListBox();
            this.lblHeader = new System.Windows.Forms.Label();
            this.txtHeader = new System.Windows.Forms.TextBox();
            this.chkInsertHeader = new System.Windows.Forms.CheckBox();
            this.lblRegularExpression = new System.Windows.Forms.Label();
            this.txtRegularExpression = new System.Windows.Forms.TextBox();
            this.chkUseRegularExpression = new System.Windows.Forms.CheckBox();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.txtLog = new System.Windows.Forms.TextBox();
            this.btnFormat = new System.Windows.Forms.Button();
            this.btnHelp = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblProjects
            // 
            this.lblProjects.Location = new System.Drawing.Point(7, 7);
            this.lblProjects.Name = "lblProjects";
            this.lblProjects.Size = new System.Drawing.Size(200, 16);
            this.lblProjects.TabIndex = 0;
            this.lblProjects.Text = "Projects:";
            // 
            // lstProjects
            // 
            this.lstProjects.CheckOnClick = true;
            this.lstProjects.Location = new System.Drawing.Point(10, 24);
            this.lstProjects.Name = "lstProjects";
            this.lstProjects.Size = new System.Drawing.Size(200, 184);
            this.lstProjects.TabIndex = 1;
            // 
            // lblHeader
            // 
            this.lblHeader.Location = new System.Drawing.Point(222, 7);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(280, 16);
            this.lblHeader.TabIndex = 2;
            this.lblHeader.Text = "Header ([FileName], [RelativePath], [Date]):";
            // 
            // txtHeader
            // 
            this.txtHeader.AcceptsReturn = true;
            this.txtHeader.Location = new System.Drawing.Point(225, 24);
            this.txtHeader.Multiline = true;
            this.txtHeader.Name = "txtHeader";
            this.txtHeader.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtHeader.Size = new System.Drawing.Size(300, 96);
            this.txtHeader.TabIndex = 3;
            // 
            // chkInsertHeader
            // 
            this.chkInsertHeader.Location = new System.Drawing.Point(225, 126);
            this.chkInsertHeader.Name = "chkInsertHeader";
            this.chkInsertHeader.Size = new System.Drawing.Size(200, 20);
            this.chkInsertHeader.TabIndex = 4;
            this.chkInsertHeader.Text = "Insert header";
            // 
            // lblRegularExpression
            // 
            this.lblRegularExpression.Location = new System.Drawing.Point(222, 150);
            this.lblRegularExpression.Name = "lblRegularExpression";
            this.lblRegularExpression.Size = new System.Drawing.Size(280, 16);
            this.lblRegularExpression.TabIndex = 5;
            this.lblRegularExpression.Text = "Regular expression that finds other headers:";
            // 
            // txtRegularExpression
            // 
            this.txtRegularExpression.Location = new System.Drawing.Point(225, 167);
            this.txtRegularExpression.Name = "txtRegularExpression";
            this.txtRegularExpression.Size = new System.Drawing.Size(300, 20);
            this.txtRegularExpression.TabIndex = 6;
            // 
            // chkUseRegularExpression
            // 
            this.chkUseRegularExpression.Location = new System.Drawing.Point(225, 190);
            this.chkUseRegularExpression.Name = "chkUseRegularExpression";
            this.chkUseRegularExpression.Size = new System.Drawing.Size(200, 20);
            this.chkUseRegularExpression.TabIndex = 7;
            this.chkUseRegularExpression.Text = "Use regular expression";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(10, 218);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(515, 20);
            this.progressBar.TabIndex = 8;
            // 
            // txtLog
            // 
            this.txtLog.Location = new System.Drawing.Point(10, 244);
            this.txtLog.Multiline = true;
            this.txtLog.Name = "txtLog";
            this.txtLog.ReadOnly = true;
            this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.txtLog.Size = new System.Drawing.Size(515, 150);
            this.txtLog.TabIndex = 9;
            // 
            // btnFormat
            // 
            this.btnFormat.Location = new System.Drawing.Point(288, 402);
            this.btnFormat.Name = "btnFormat";
            this.btnFormat.Size = new System.Drawing.Size(75, 23);
            this.btnFormat.TabIndex = 10;
            this.btnFormat.Text = "Format";
            this.btnFormat.Click += new System.EventHandler(this.btnFormat_Click);
            // 
            // btnHelp
            // 
            this.btnHelp.Location = new System.Drawing.Point(369, 402);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(75, 23);
            this.btnHelp.TabIndex = 11;
            this.btnHelp.Text = "Help";
            this.btnHelp.Click += new System.EventHandler(this.btnHelp_Click);
            // 
            // btnClose
            // 
            this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnClose.Location = new System.Drawing.Point(450, 402);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 12;
            this.btnClose.Text = "Close";
            // 
            // FormatDialog
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.btnClose;
            this.ClientSize = new System.Drawing.Size(537, 433);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnFormat);
            this.Controls.Add(this.txtLog);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.chkUseRegularExpression);
            this.Controls.Add(this.txtRegularExpression);
            this.Controls.Add(this.lblRegularExpression);
            this.Controls.Add(this.chkInsertHeader);
            this.Controls.Add(this.txtHeader);
            this.Controls.Add(this.lblHeader);
            this.Controls.Add(this.lstProjects);
            this.Controls.Add(this.lblProjects);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FormatDialog";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fast Formatter";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Lists the solution's C# projects and web sites, collected into Settings.ProjectArray as
        /// the unattended run collects them, and shows the header options from Settings.
        /// </summary>
        public FormatDialog(DTE2 applicationObject)
        {
            InitializeComponent();
            this.applicationObject = applicationObject;

            // AddProjects is called for its side effect of filling Settings.ProjectArray, which
            // the loop below reads straight after; the configuration file name is null because no
            // file is processed here.
            new CommandLineProcessor(applicationObject, null).AddProjects();
            foreach (Project project in Settings.ProjectArray)
            {
                // Items are added in array order, so list position i is index i of
                // Settings.ProjectArray; sorting or filtering the list would break that match.
                this.lstProjects.Items.Add(project.Name);
            }

            this.txtHeader.Text = Settings.HeaderTemplate;
            this.chkInsertHeader.Checked = Settings.InsertHeaderFlag;
            this.txtRegularExpression.Text = Settings.HeaderRegExpression;
            this.chkUseRegularExpression.Checked = Settings.RegExpressionFlag;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Events
        /// <summary>
        /// Writes the options back to Settings and formats the checked projects, unless the
        /// regular expression is refused.
        /// </summary>
        private void btnFormat_Click(object sender, System.EventArgs e)
        {
            // The options reach Settings before validation, so a refused expression is still kept
            // there and reappears the next time the dialog opens.
            Settings.HeaderTemplate = this.txtHeader.Text;
            Settings.InsertHeaderFlag = this.chkInsertHeader.Checked;
            Settings.HeaderRegExpression = this.txtRegularExpression.Text;
            Settings.RegExpressionFlag = this.chkUseRegularExpression.Checked;
            if (!Settings.ValidateHeaderRegExpression())
            {
                MessageBox.Show(this, "The regular expression is empty or not valid. Please correct it, or clear Use regular expression.", "Fast Formatter", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            Document activeDocument = this.applicationObject.ActiveDocument;
            // With no active document the name becomes the empty string, not null.
            Settings.CurrentFileName = activeDocument != null ? activeDocument.FullName : "";
            ArrayList selectedProjectArrayIndices = new ArrayList();
            // The checked positions are copied into a plain ArrayList of ints; with nothing
            // checked the list is empty and the formatter still starts.
            foreach (int index in this.lstProjects.CheckedIndices)
            {
                selectedProjectArrayIndices.Add(index);
            }
            Settings.SelectedProjectArrayIndices = selectedProjectArrayIndices;

            // Resetting the bar and the log lets a second run in the same dialog start from zero.
            this.progressBar.Value = 0;
            this.txtLog.Clear();
            Formatter formatter = new Formatter(this.applicationObject);
            formatter.OnProcessStatusChange += new ProcessStatusChangeHandler(this.formatter_OnProcessStatusChange);
            // Each click makes a new Formatter, and this dialog's handler is the only one attached
            // to it.
            formatter.StartFormatting();
        }

        private void formatter_OnProcessStatusChange(object formatter, ProcessStatusEventArgs processStatusEventArgs)
        {
            // Value must lie within the bar's default range of 0 to 100, or setting it throws
            // ArgumentOutOfRangeException.
            this.progressBar.Value = processStatusEventArgs.percentComplete;
            // The detail text is appended as given, so any line breaks between entries have to
            // come from the formatter.
            this.txtLog.AppendText(processStatusEventArgs.statusDetail);
        }

        private void btnHelp_Click(object sender, System.EventArgs e)
        {
            // The dialog is passed as owner, whereas the Help command in Connect passes null.
            TechSupport.DisplayOnlineHelp(this);
        }
        #endregion
    }
}
