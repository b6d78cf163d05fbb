using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DevEnv;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace System.Runtime.CompilerServices
{
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace FastFormatter.Tests
{
    /// <summary>
    /// A sample solution on disk, the stand-in host with the add-in loaded, and a driver for modal
    /// dialogs that never waits on one.
    /// </summary>
    internal static class TestSupport
    {
        internal const string Unformatted = "class {0}{{int x;}}\n";
        internal const string Formatted = "class {0} {{ int x; }}\n";

        /// <summary>
        /// The settings file (under LocalApplicationData) goes to a folder of this test run.
        /// </summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Initialize()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", NewFolder());
        }

        internal static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fft-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Sample.sln: Alpha (A.cs, Sub/S.cs, bin/Skip.cs and extra files), Beta (B.cs) inside
        /// the solution folder Libraries, and the web site Site (Default.aspx.cs).
        /// </summary>
        internal static string CreateSolution(int extraAlphaFiles = 0)
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "Sample.sln"),
                "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Alpha\", \"Alpha\\Alpha.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\r\nEndProject\r\n" +
                "Project(\"{2150E333-8FDC-42A3-9474-1A3956D46DE8}\") = \"Libraries\", \"Libraries\", \"{22222222-2222-2222-2222-222222222222}\"\r\nEndProject\r\n" +
                "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"Beta\", \"Beta\\Beta.csproj\", \"{33333333-3333-3333-3333-333333333333}\"\r\nEndProject\r\n" +
                "Project(\"{E24C65DC-7377-472B-9ABA-BC803B73C61A}\") = \"Site\", \"Site\\\", \"{44444444-4444-4444-4444-444444444444}\"\r\nEndProject\r\n" +
                "Global\r\n\tGlobalSection(NestedProjects) = preSolution\r\n\t\t{33333333-3333-3333-3333-333333333333} = {22222222-2222-2222-2222-222222222222}\r\n\tEndGlobalSection\r\nEndGlobal\r\n");
            foreach (string file in new[] { "Alpha/Alpha.csproj", "Alpha/A.cs", "Alpha/Sub/S.cs", "Alpha/bin/Skip.cs", "Beta/Beta.csproj", "Beta/B.cs", "Site/Default.aspx.cs" }
                .Concat(Enumerable.Range(1, extraAlphaFiles).Select(i => "Alpha/X" + i + ".cs")))
            {
                string path = Path.Combine(folder, file);
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, string.Format(Unformatted, Path.GetFileNameWithoutExtension(file).Replace(".aspx", "")));
            }
            return folder;
        }

        internal static string Read(string folder, string file)
        {
            return File.ReadAllText(Path.Combine(folder, file));
        }

        internal static bool IsFormatted(string folder, string file)
        {
            return Read(folder, file).EndsWith(string.Format(Formatted, Path.GetFileNameWithoutExtension(file).Replace(".aspx", "")));
        }

        /// <summary>
        /// The stand-in host on folder's Sample.sln with the add-in connected, as devenv starts it.
        /// </summary>
        internal static Host Start(string folder)
        {
            Host host = new Host();
            host.Solution.Open(Path.Combine(folder, "Sample.sln"));
            Program.Load(host, new Connect(), false);
            return host;
        }

        /// <summary>
        /// Runs a command that shows modal forms. Each step acts on the next form that comes on
        /// top (a dialog, then a message box it opens); after 30 seconds every form is closed.
        /// </summary>
        internal static void Drive(Action run, params Action<Form>[] steps)
        {
            int next = 0;
            Form handled = null;
            DateTime deadline = DateTime.Now.AddSeconds(30);
            using (Timer timer = new Timer())
            {
                timer.Interval = 100;
                timer.Tick += delegate
                {
                    Form top = Application.OpenForms.Count > 0 ? Application.OpenForms[Application.OpenForms.Count - 1] : null;
                    if (DateTime.Now > deadline)
                    {
                        top?.Close();
                    }
                    else if (top != null && top != handled && next < steps.Length)
                    {
                        Action<Form> step = steps[next++];
                        handled = top;
                        top.BeginInvoke(new Action(() => step(top)));
                    }
                };
                timer.Start();
                run();
            }
            Xunit.Assert.True(next == steps.Length && DateTime.Now < deadline, "the dialogs did not come up as expected");
        }

        internal static T Control<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls[name];
        }

        /// <summary>
        /// Runs the stand-in devenv as README starts it, in folder, with its own home folder.
        /// Without input its standard input stays open, so it has to end by itself.
        /// </summary>
        internal static string RunDevenv(string folder, string arguments, string input = null)
        {
            string devenv = Path.Combine(Path.GetDirectoryName(typeof(Host).Assembly.Location), "devenv.exe");
            ProcessStartInfo startInfo = new ProcessStartInfo("mono", "\"" + devenv + "\" " + arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
            };
            startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
            startInfo.EnvironmentVariables["HOME"] = Path.Combine(folder, "home");
            startInfo.EnvironmentVariables["XDG_DATA_HOME"] = Path.Combine(folder, "home");
            using (Process process = Process.Start(startInfo))
            {
                if (input != null)
                {
                    process.StandardInput.Write(input);
                    process.StandardInput.Close();
                }
                System.Threading.Tasks.Task<string> output = process.StandardOutput.ReadToEndAsync();
                bool exited = process.WaitForExit(60000);
                if (!exited)
                {
                    process.Kill();
                }
                Xunit.Assert.True(exited, "devenv did not exit");
                return output.Result;
            }
        }
    }
}
