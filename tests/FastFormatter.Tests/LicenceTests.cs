using System.Windows.Forms;
using DevEnv;
using Xunit;

namespace FastFormatter.Tests
{
    public class LicenceTests
    {
        /// <summary>
        /// Null, a short value and two sixteen-character values are each refused.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("0123")]
        [InlineData("ZZZZZZZZZZZZZZZZ")]
        [InlineData("0000000000000000")]
        public void SerialNumberIsValidRefusesBadInput(string serialNumber)
        {
            Assert.False(SerialNumber.IsValid(serialNumber));
        }

        [Fact]
        public void DeleteRegistryRemovesTheStoredSerialNumberAndLeavesTheTrial()
        {
            TestSupport.Start(TestSupport.CreateSolution());
            SecurityManager securityManager = Connect.AppSecurityManager;
            // The SecurityManager comes from the static Connect.AppSecurityManager and is shared,
            // so any stored serial is put back in finally.
            string saved = securityManager.SerialNumber;
            try
            {
                securityManager.SerialNumber = "stored-value";
                using (Dialogs.BuildSerialNumber dialog = new Dialogs.BuildSerialNumber())
                {
                    // PerformClick only raises Click when the button can be selected, which needs
                    // the dialog shown.
                    dialog.Show();
                    TestSupport.Control<Button>(dialog, "btnDeleteRegEntry").PerformClick();
                }
                // After the delete there is no serial and the trial limit of 10 applies.
                Assert.Null(securityManager.SerialNumber);
                Assert.Equal(SerialNumber.SerialType.Trial, securityManager.SerialType);
                Assert.Equal(10, securityManager.TrialCount);
            }
            finally
            {
                if (saved != null)
                {
                    securityManager.SerialNumber = saved;
                }
            }
        }

        [Fact]
        public void AboutShowsTheVersionAndTheTrialText()
        {
            Host host = TestSupport.Start(TestSupport.CreateSolution());
            string version = null;
            string serial = null;
            TestSupport.Drive(() => host.ExecuteLine("FastFormatter.Connect.About"), about =>
            {
                version = TestSupport.Control<Label>(about, "lblVersion").Text;
                serial = TestSupport.Control<Label>(about, "lblSerialNumber").Text;
                about.Close();
            });
            // The label shows the full four-part assembly version.
            Assert.Equal(typeof(Connect).Assembly.GetName().Version.ToString(), version);
            Assert.Contains("Trial version: formats up to 10 files", serial);
        }

        [Fact]
        public void ActivateRefusesAnInvalidSerialNumberWithAMessageAndStaysOpen()
        {
            Host host = TestSupport.Start(TestSupport.CreateSolution());
            string caption = null;
            bool stayedOpen = false;
            // The handlers take the windows in the order they appear: the activate dialog, the
            // message box, then the activate dialog again.
            TestSupport.Drive(() => host.ExecuteLine("FastFormatter.Connect.Activate"),
                activate =>
                {
                    TestSupport.Control<TextBox>(activate, "txtSerialNumber").Text = "NOT-A-SERIAL";
                    TestSupport.Control<Button>(activate, "btnOK").PerformClick();
                },
                message =>
                {
                    caption = message.Text;
                    message.Close();
                },
                activate =>
                {
                    // Still visible after the message closes shows the invalid serial did not
                    // dismiss the dialog.
                    stayedOpen = activate.Visible;
                    activate.Close();
                });
            Assert.Equal("Fast Formatter", caption);
            Assert.True(stayedOpen);
        }
    }
}
