/*
 * Runs the add-in's commands through the devenv host as it would be used. CommandLine is passed as
 * a /command argument naming an XML config, FormatFile and File.Exit are fed as script lines, and
 * Help is run against a viewer script. Results are read from the solution files, the error log and
 * the host's output.
 */
using System.IO;
using System.Text;
using System.Threading;
using DevEnv;
using Xunit;

namespace FastFormatter.Tests
{
    /// <summary>
    /// The commands as devenv runs them: the unattended run, Format File and Help.
    /// </summary>
    public class HostTests
    {
        [Fact]
        public void CommandLineFormatsAndHeadsOnlyTheNamedProjectsSavesAndExits()
        {
            string folder = TestSupport.CreateSolution();
            // FormatAll is false and only Beta is listed, so only B.cs is formatted and headed,
            // while Alpha stays as written.
            File.WriteAllText(Path.Combine(folder, "config.xml"),
                "<FFCommandLineConfig><SolutionFile>Sample.sln</SolutionFile><FormatterOptions><FormatAll>false</FormatAll>" +
                "<Projects><Project><Name>Beta</Name></Project></Projects><Header>File: [FileName]</Header>" +
                "<InsertHeader>true</InsertHeader><UseRegularExpression>false</UseRegularExpression></FormatterOptions></FFCommandLineConfig>");

            TestSupport.RunDevenv(folder, "/command \"FastFormatter.Connect.CommandLine config.xml\"");

            Assert.Equal("// <fileheader>\r\n// File: B.cs\r\n// </fileheader>\r\n" + string.Format(TestSupport.Formatted, "B"), TestSupport.Read(folder, "Beta/B.cs"));
            Assert.Equal(string.Format(TestSupport.Unformatted, "A"), TestSupport.Read(folder, "Alpha/A.cs"));
            // A successful run leaves no error log behind.
            Assert.False(File.Exists(Path.Combine(folder, "FastFormatterErrorLog.txt")));
        }

        [Fact]
        public void CommandLineWritesAMissingConfigFileToTheErrorLogAndExits()
        {
            string folder = TestSupport.CreateSolution();
            TestSupport.RunDevenv(folder, "/command \"FastFormatter.Connect.CommandLine missing.xml\"");
            // The error log is read as UTF-16.
            Assert.EndsWith("missing.xml) could not be found.", File.ReadAllText(Path.Combine(folder, "FastFormatterErrorLog.txt"), Encoding.Unicode));
        }

        [Fact]
        public void FormatFileFormatsTheOpenFileAndLeavesAReadOnlyFile()
        {
            string folder = TestSupport.CreateSolution();
            // Marking B.cs read-only makes its FormatFile fail, while A.cs formats normally.
            File.SetAttributes(Path.Combine(folder, "Beta/B.cs"), FileAttributes.ReadOnly);

            // Each line of this script is one host command. File.Exit ends the run after the
            // second file.
            string output = TestSupport.RunDevenv(folder, "Sample.sln",
                "File.OpenFile Alpha/A.cs\nFastFormatter.Connect.FormatFile\nFile.OpenFile Beta/B.cs\nFastFormatter.Connect.FormatFile\nFile.Exit\n");

            Assert.True(TestSupport.IsFormatted(folder, "Alpha/A.cs"));
            Assert.Contains("A.cs...formatted file...", output);
            Assert.Contains("B.cs...ERROR...file is read-only", output);
            Assert.Equal(string.Format(TestSupport.Unformatted, "B"), TestSupport.Read(folder, "Beta/B.cs"));
        }

        [Fact]
        public void HelpOpensTheHelpFileBesideTheAssembly()
        {
            string folder = TestSupport.NewFolder();
            string viewer = Path.Combine(folder, "viewer");
            // The script writes its first argument to a temporary file and then renames it, so
            // ".opened" appears only once it is complete and the polling below never reads a
            // half-written file.
            File.WriteAllText(viewer, "#!/bin/sh\necho \"$1\" > \"$0.tmp\" && mv \"$0.tmp\" \"$0.opened\"\n");
            System.Diagnostics.Process.Start("chmod", "+x " + viewer).WaitForExit();
            // The test expects Help to start this script with the help file's path.
            System.Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);

            Host host = TestSupport.Start(TestSupport.CreateSolution());
            TestSupport.Drive(() => host.ExecuteLine("FastFormatter.Connect.Help"));

            string helpFile = Path.Combine(Path.GetDirectoryName(typeof(Connect).Assembly.Location), "FastFormatter.chm");
            // The viewer runs in a separate process, so the test waits up to 10 seconds for its
            // file.
            Assert.True(SpinWait.SpinUntil(() => File.Exists(viewer + ".opened"), 10000));
            Assert.Equal(helpFile, File.ReadAllText(viewer + ".opened").Trim());
            // ITSF is the signature at the start of a compiled HTML help file, so this checks that
            // a real .chm sits beside the assembly.
            Assert.Equal("ITSF", Encoding.ASCII.GetString(File.ReadAllBytes(helpFile), 0, 4));
        }
    }
}
