/*
 * Drives the Format command's dialog in a DevEnv host over a sample solution from TestSupport,
 * fills its controls by name, and then checks the files on disk. Format saves the progress bar
 * value and the log text in fields before closing the dialog, because the assertions run only
 * after Drive returns. The tests cover formatting and heading one checked project, the options
 * coming back in a freshly started host, the refusal of an invalid regular expression, and the
 * 10-file trial limit.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevEnv;
using Xunit;

namespace FastFormatter.Tests
{
    public class FormatDialogTests
    {
        private string log;
        private int progress;

        /// <summary>
        /// Checks one project, sets the options and clicks Format; the log and the bar are kept.
        /// </summary>
        private void Format(Form dialog, string project, string header, string regularExpression, bool useRegularExpression)
        {
            CheckedListBox projects = TestSupport.Control<CheckedListBox>(dialog, "lstProjects");
            // A project name that is not in the list gives IndexOf -1, which SetItemChecked
            // rejects with an exception, so the test fails at once.
            projects.SetItemChecked(projects.Items.IndexOf(project), true);
            TestSupport.Control<TextBox>(dialog, "txtHeader").Text = header;
            // Header insertion follows the header text, so the empty header in the trial test also
            // turns insertion off.
            TestSupport.Control<CheckBox>(dialog, "chkInsertHeader").Checked = header.Length > 0;
            TestSupport.Control<TextBox>(dialog, "txtRegularExpression").Text = regularExpression;
            TestSupport.Control<CheckBox>(dialog, "chkUseRegularExpression").Checked = useRegularExpression;
            TestSupport.Control<Button>(dialog, "btnFormat").PerformClick();
            this.progress = TestSupport.Control<ProgressBar>(dialog, "progressBar").Value;
            this.log = TestSupport.Control<TextBox>(dialog, "txtLog").Text;
            dialog.Close();
        }

        [Fact]
        public void FormatFormatsAndHeadsOnlyTheCheckedProjectAndShowsTheOptionsAtTheNextStart()
        {
            string folder = TestSupport.CreateSolution();
            Host host = TestSupport.Start(folder);
            string[] listed = null;
            TestSupport.Drive(() => host.ExecuteLine("FastFormatter.Connect.Format"), dialog =>
            {
                listed = TestSupport.Control<CheckedListBox>(dialog, "lstProjects").Items.Cast<string>().OrderBy(n => n).ToArray();
                this.Format(dialog, "Beta", "File: [FileName]", "^// old$", false);
            });

            // The names are sorted first, so the order in which the dialog lists the projects does
            // not matter.
            Assert.Equal(new[] { "Alpha", "Beta", "Site" }, listed);
            Assert.Equal(100, this.progress);
            // Only Beta was checked, so exactly one file, B.cs, counts as processed, and
            // Alpha/A.cs must stay as written.
            Assert.EndsWith("Finished formatting...1 files processed...0 errors", this.log);
            // "File: [FileName]" becomes "// File: B.cs" between the fileheader tag lines, each
            // ending in CRLF, ahead of the formatted code.
            Assert.Equal("// <fileheader>\r\n// File: B.cs\r\n// </fileheader>\r\n" + string.Format(TestSupport.Formatted, "B"), TestSupport.Read(folder, "Beta/B.cs"));
            Assert.Equal(string.Format(TestSupport.Unformatted, "A"), TestSupport.Read(folder, "Alpha/A.cs"));

            // The static settings are blanked in memory, so whatever the next dialog shows must
            // come from what the first run saved.
            Settings.HeaderTemplate = "";
            Settings.InsertHeaderFlag = false;
            Settings.HeaderRegExpression = "";
            Host next = TestSupport.Start(folder);
            string[] shown = null;
            TestSupport.Drive(() => next.ExecuteLine("FastFormatter.Connect.Format"), dialog =>
            {
                shown = new[] { "txtHeader", "chkInsertHeader", "txtRegularExpression", "chkUseRegularExpression" }
                    .Select(name => dialog.Controls[name] is CheckBox ? ((CheckBox)dialog.Controls[name]).Checked.ToString() : dialog.Controls[name].Text).ToArray();
                dialog.Close();
            });
            // The regular-expression box was left unchecked, so it reads back as "False" while its
            // pattern is still kept.
            Assert.Equal(new[] { "File: [FileName]", "True", "^// old$", "False" }, shown);
        }

        [Fact]
        public void FormatRefusesABadRegularExpressionWithBothFlagsOn()
        {
            string folder = TestSupport.CreateSolution();
            Host host = TestSupport.Start(folder);
            string caption = null;
            TestSupport.Drive(() => host.ExecuteLine("FastFormatter.Connect.Format"),
                dialog => this.Format(dialog, "Beta", "File: [FileName]", "(", true),
                message =>
                {
                    // The third callback receives the message box that the invalid pattern "("
                    // raises, and its caption identifies it.
                    caption = message.Text;
                    message.Close();
                });

            Assert.Equal("Fast Formatter", caption);
            // An empty log and an unchanged B.cs show that the refusal came before any file was
            // touched.
            Assert.Equal("", this.log);
            Assert.Equal(string.Format(TestSupport.Unformatted, "B"), TestSupport.Read(folder, "Beta/B.cs"));
        }

        [Fact]
        public void PastTheTrialLimitTheMessageAppearsAndTheRestStayUntouched()
        {
            string folder = TestSupport.CreateSolution(10);
            Host host = TestSupport.Start(folder);
            TestSupport.Drive(() => host.ExecuteLine("FastFormatter.Connect.Format"), dialog => this.Format(dialog, "Alpha", "", "", false));

            Assert.Contains("The trial version of Fast Formatter is limited to 10 files.", this.log);
            Assert.EndsWith("Finished formatting...10 files processed...0 errors", this.log);
            // Paths are cut down to solution-relative form, such as Alpha/X.cs, by dropping the
            // folder and one separator, so that IsFormatted can take them.
            string[] files = Directory.GetFiles(Path.Combine(folder, "Alpha"), "*.cs", SearchOption.AllDirectories)
                .Where(f => !f.Contains("bin")).Select(f => f.Substring(folder.Length + 1)).ToArray();
            // Of the 12 .cs files outside bin, 10 must be formatted, which leaves two past the
            // limit untouched.
            Assert.Equal(12, files.Length);
            Assert.Equal(10, files.Count(f => TestSupport.IsFormatted(folder, f)));
            // The file under bin was left out of the count above and must stay unformatted as
            // well.
            Assert.False(TestSupport.IsFormatted(folder, "Alpha/bin/Skip.cs"));
        }
    }
}
