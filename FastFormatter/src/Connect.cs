namespace FastFormatter
{
    using System;
    using System.Reflection;
    using System.Windows.Forms;
    using EnvDTE;
    using EnvDTE80;
    using Extensibility;
    using FastFormatter.Dialogs;

    /// <summary>
    /// The add-in class Visual Studio creates. It registers the named commands
    /// FastFormatter.Connect.&lt;Name&gt; and runs them, and holds what the dialogs and the
    /// formatter share: the version, the security manager and the trial text.
    /// </summary>
    public class Connect : IDTExtensibility2, IDTCommandTarget
    {
        #region Fields
        /// <summary>
        /// A prerelease build is not limited; this one is, so the trial stays in force.
        /// </summary>
        public static readonly bool Prerelease = false;

        private const string CommandPrefix = "FastFormatter.Connect.";

        /// <summary>
        /// Each command's short name and the text Visual Studio shows for it.
        /// </summary>
        private static readonly string[,] commands =
        {
            { "Format", "Fast Formatter..." },
            { "FormatFile", "Format File" },
            { "CommandLine", "Format From Configuration File" },
            { "About", "About Fast Formatter" },
            { "Activate", "Activate Fast Formatter" },
            { "Help", "Fast Formatter Help" },
        };

        private static SecurityManager appSecurityManager = null;
        private DTE2 applicationObject;
        private AddIn addInInstance;
        #endregion

        #region Static Members
        /// <summary>
        /// The add-in assembly's version.
        /// </summary>
        public static string VersionInfo
        {
            get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
        }

        internal static SecurityManager AppSecurityManager
        {
            get { return appSecurityManager; }
        }

        /// <summary>
        /// Says whether this is the full version or the trial, and the trial's file limit.
        /// </summary>
        internal static string TrialInfo
        {
            get
            {
                if (appSecurityManager.SerialType == SerialNumber.SerialType.Full)
                {
                    return "Full version";
                }
                return String.Format("Trial version: formats up to {0} files in each run", appSecurityManager.TrialCount);
            }
        }

        internal static void DisplayProblem(string problem)
        {
            MessageBox.Show(problem, "Fast Formatter", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
        }
        #endregion

        #region IDTExtensibility2
        /// <summary>
        /// Keeps the host and the add-in, loads the saved settings, and registers the named
        /// commands when Visual Studio sets up the add-in's user interface.
        /// </summary>
        public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom)
        {
            this.applicationObject = (DTE2)application;
            this.addInInstance = (AddIn)addInInst;
            appSecurityManager = new SecurityManager();
            Settings.ReadSettings();

            if (connectMode == ext_ConnectMode.ext_cm_UISetup)
            {
                object[] contextGuids = new object[] { };
                Commands2 commandList = (Commands2)this.applicationObject.Commands;
                for (int i = 0; i < commands.GetLength(0); i++)
                {
                    try
                    {
                        commandList.AddNamedCommand2(this.addInInstance, commands[i, 0], commands[i, 1], commands[i, 1], true, 59, ref contextGuids,
                            (int)vsCommandStatus.vsCommandStatusSupported + (int)vsCommandStatus.vsCommandStatusEnabled,
                            (int)vsCommandStyle.vsCommandStylePictAndText, vsCommandControlType.vsCommandControlTypeButton);
                    }
                    catch (ArgumentException)
                    {
                        // The command is already registered.
                    }
                }
            }
        }

        public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
        {
        }

        public void OnAddInsUpdate(ref Array custom)
        {
        }

        public void OnStartupComplete(ref Array custom)
        {
        }

        public void OnBeginShutdown(ref Array custom)
        {
        }
        #endregion

        #region IDTCommandTarget
        /// <summary>
        /// Enables every command of this add-in.
        /// </summary>
        public void QueryStatus(string commandName, vsCommandStatusTextWanted neededText, ref vsCommandStatus status, ref object commandText)
        {
            status = vsCommandStatus.vsCommandStatusUnsupported;
            commandText = null;
            if (neededText == vsCommandStatusTextWanted.vsCommandStatusTextWantedNone)
            {
                for (int i = 0; i < commands.GetLength(0); i++)
                {
                    if (commandName == CommandPrefix + commands[i, 0])
                    {
                        status = vsCommandStatus.vsCommandStatusSupported | vsCommandStatus.vsCommandStatusEnabled;
                    }
                }
            }
        }

        /// <summary>
        /// Runs a command. varIn holds the rest of the command line, the configuration file's name
        /// for CommandLine.
        /// </summary>
        public void Exec(string commandName, vsCommandExecOption executeOption, ref object varIn, ref object varOut, ref bool handled)
        {
            varOut = null;
            handled = false;
            if (executeOption != vsCommandExecOption.vsCommandExecOptionDoDefault)
            {
                return;
            }

            handled = true;
            switch (commandName)
            {
                case CommandPrefix + "Format":
                    using (FormatDialog formatDialog = new FormatDialog(this.applicationObject))
                    {
                        formatDialog.ShowDialog();
                    }
                    break;
                case CommandPrefix + "FormatFile":
                    this.FormatActiveDocument();
                    break;
                case CommandPrefix + "CommandLine":
                    new CommandLineProcessor(this.applicationObject, varIn as string).Process();
                    break;
                case CommandPrefix + "About":
                    using (About about = new About())
                    {
                        about.ShowDialog();
                    }
                    break;
                case CommandPrefix + "Activate":
                    using (Activate activate = new Activate())
                    {
                        activate.ShowDialog();
                    }
                    break;
                case CommandPrefix + "Help":
                    TechSupport.DisplayOnlineHelp(null);
                    break;
                default:
                    handled = false;
                    break;
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Formats the active document alone; the progress text goes to the status bar.
        /// </summary>
        private void FormatActiveDocument()
        {
            Document document = this.applicationObject.ActiveDocument;
            if (document != null)
            {
                Formatter formatter = new Formatter(this.applicationObject);
                formatter.OnProcessStatusChange += new ProcessStatusChangeHandler(this.formatter_OnProcessStatusChange);
                formatter.StartFormatting(document.FullName, document.ProjectItem, true);
            }
        }

        private void formatter_OnProcessStatusChange(object formatter, ProcessStatusEventArgs processStatusEventArgs)
        {
            this.applicationObject.StatusBar.Text = processStatusEventArgs.statusDetail;
        }
        #endregion
    }
}
