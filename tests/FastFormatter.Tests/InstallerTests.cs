/*
 * Runs installutil.exe from the test output folder under mono against a copy of
 * InstallationHelper.dll. APPDATA and ALLUSERSPROFILE are redirected into a temporary folder, and
 * the test checks the FastFormatter.AddIn manifest written for one user and for all users.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace FastFormatter.Tests
{
    public class InstallerTests
    {
        private static void InstallUtil(string folder, string arguments)
        {
            string bin = Path.GetDirectoryName(typeof(InstallerTests).Assembly.Location);
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + Path.Combine(bin, "installutil.exe") + "\" " + arguments);
            startInfo.UseShellExecute = false;
            // MONO_IOMAP=all lets Mono resolve Windows-style paths, including backslashes and
            // differing case, on the test file system.
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            startInfo.EnvironmentVariables["APPDATA"] = Path.Combine(folder, "appdata");
            startInfo.EnvironmentVariables["ALLUSERSPROFILE"] = Path.Combine(folder, "all");
            using (Process process = Process.Start(startInfo))
            {
                // Every run must end within 60 seconds and exit with 0, so a failing install fails
                // the test here.
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }
        }

        [Fact]
        public void InstallWritesTheManifestNamingTheDllAndUninstallDeletesIt()
        {
            string folder = TestSupport.NewFolder();
            string app = Path.Combine(folder, "app");
            Directory.CreateDirectory(app);
            string bin = Path.GetDirectoryName(typeof(InstallerTests).Assembly.Location);
            foreach (string file in new[] { "InstallationHelper.dll", "FastFormatter.AddIn", "FastFormatter.dll" })
            {
                File.Copy(Path.Combine(bin, file), Path.Combine(app, file));
            }
            string helper = "\"" + Path.Combine(app, "InstallationHelper.dll") + "\"";
            string userManifest = Path.Combine(folder, "appdata/Microsoft/MSEnvShared/Addins/FastFormatter.AddIn");
            string allUsersManifest = Path.Combine(folder, "all/Application Data/Microsoft/MSEnvShared/Addins/FastFormatter.AddIn");

            InstallUtil(folder, helper);
            // The manifest names the DLL with a backslash separator and is read as UTF-16.
            Assert.Contains("<Assembly>" + app + "\\FastFormatter.dll</Assembly>", File.ReadAllText(userManifest, Encoding.Unicode));
            // A second install over the first must succeed and still leave a valid manifest.
            InstallUtil(folder, helper);
            Assert.Contains("<FullClassName>FastFormatter.Connect</FullClassName>", File.ReadAllText(userManifest, Encoding.Unicode));

            InstallUtil(folder, "/AllUsers=1 " + helper);
            Assert.True(File.Exists(allUsersManifest));
            // Each install overwrites the saved state, so /u undoes the last, all-users install
            // and removes that manifest.
            InstallUtil(folder, "/u " + helper);
            Assert.False(File.Exists(allUsersManifest));
        }
    }
}
