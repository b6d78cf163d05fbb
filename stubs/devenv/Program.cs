// Stand-in for Visual Studio (devenv.exe): opens a solution, loads the FastFormatter add-in as
// Visual Studio does, runs a /command, then typed commands, one a line, like the Command Window,
// until File.Exit or the end of its input.
namespace DevEnv
{
    using System;
    using EnvDTE;
    using Extensibility;

    public static class Program
    {
        /// <summary>
        /// devenv [Solution.sln] [/command "Name args"]
        /// </summary>
        [STAThread]
        public static int Main(string[] args)
        {
            string solutionFile = null;
            string command = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].Equals("/command", StringComparison.OrdinalIgnoreCase) && i + 1 < args.Length)
                {
                    command = args[++i];
                }
                else
                {
                    solutionFile = args[i];
                }
            }

            Host host = new Host();
            if (solutionFile != null)
            {
                host.Solution.Open(solutionFile);
            }
            FastFormatter.Connect connect = new FastFormatter.Connect();
            Load(host, connect, command != null);

            if (command != null)
            {
                Run(host, command);
            }
            string line;
            while (!host.Exited && (line = Console.ReadLine()) != null)
            {
                Run(host, line);
            }
            return 0;
        }

        /// <summary>
        /// Runs one command line; a failing command is reported and the host goes on.
        /// </summary>
        private static void Run(Host host, string line)
        {
            try
            {
                host.ExecuteLine(line);
            }
            catch (Exception exception)
            {
                Console.Error.WriteLine(exception.Message);
            }
        }

        /// <summary>
        /// Connects the add-in once to set up its commands, then in startup mode, or in command
        /// line mode for a /command.
        /// </summary>
        public static void Load(Host host, IDTExtensibility2 addInObject, bool commandLine)
        {
            AddIn addIn = new HostAddIn(addInObject);
            Array custom = new object[0];
            addInObject.OnConnection(host, ext_ConnectMode.ext_cm_UISetup, addIn, ref custom);
            addInObject.OnConnection(host, commandLine ? ext_ConnectMode.ext_cm_CommandLine : ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
        }
    }
}
