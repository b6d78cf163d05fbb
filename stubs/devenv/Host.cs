// Stand-in for Visual Studio, the host that loads the add-in: the part of the EnvDTE object model
// that FastFormatter calls, over a solution on disk. Members FastFormatter does not call throw
// NotImplementedException.
namespace DevEnv
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using EnvDTE;
    using EnvDTE80;
    using Microsoft.CodeAnalysis.CSharp;

    /// <summary>
    /// The application object: open document windows, the active window, the solution, the
    /// status bar and one dispatcher for typed and executed commands.
    /// </summary>
    public class Host : DTE2
    {
        #region Fields
        private readonly List<HostWindow> windows = new List<HostWindow>();
        private readonly HostCommands commands = new HostCommands();
        private readonly HostStatusBar statusBar = new HostStatusBar();
        private readonly HostSolution solution;
        private HostWindow activeWindow;
        private Microsoft.CodeAnalysis.AdhocWorkspace workspace;
        #endregion

        public Host()
        {
            this.solution = new HostSolution(this);
        }

        #region Host Members
        /// <summary>
        /// True once File.Exit has run: the host then stops reading commands.
        /// </summary>
        public bool Exited { get; private set; }

        internal List<HostWindow> WindowList
        {
            get { return this.windows; }
        }

        internal void Activate(HostWindow window)
        {
            this.activeWindow = window;
        }

        internal void Remove(HostWindow window)
        {
            this.windows.Remove(window);
            if (this.activeWindow == window)
            {
                this.activeWindow = this.windows.Count > 0 ? this.windows[this.windows.Count - 1] : null;
            }
        }

        /// <summary>
        /// Runs one typed line, "Name args", as the Command Window does.
        /// </summary>
        public void ExecuteLine(string line)
        {
            line = line.Trim();
            if (line.Length > 0)
            {
                int space = line.IndexOf(' ');
                this.ExecuteCommand(space < 0 ? line : line.Substring(0, space), space < 0 ? "" : line.Substring(space + 1).Trim());
            }
        }

        /// <summary>
        /// Opens a file of the solution, or a miscellaneous file, and makes it the active document.
        /// </summary>
        private void OpenFile(string fileName)
        {
            string fullPath = System.IO.Path.GetFullPath(fileName);
            if (!File.Exists(fullPath))
            {
                throw new FileNotFoundException("The file does not exist.", fullPath);
            }
            HostProjectItem projectItem = this.solution.FindProjectItem(fullPath) as HostProjectItem;
            if (projectItem == null)
            {
                projectItem = HostProject.Miscellaneous(this).AddFile(fullPath);
            }
            projectItem.Open(Constants.vsViewKindPrimary).Activate();
        }

        /// <summary>
        /// Formats the active document's file with Roslyn's C# formatter and writes it back.
        /// </summary>
        private void FormatDocument()
        {
            Document document = this.ActiveDocument;
            if (document == null)
            {
                throw new InvalidOperationException("Command \"Edit.FormatDocument\" is not available: there is no active document.");
            }
            if (this.workspace == null)
            {
                this.workspace = new Microsoft.CodeAnalysis.AdhocWorkspace();
            }
            // As Visual Studio's editor does, a file that is not UTF-8 is read in the ANSI code page,
            // and the file is written back in the encoding it was read in.
            System.Text.Encoding encoding = new System.Text.UTF8Encoding(false, true);
            try
            {
                File.ReadAllText(document.FullName, encoding);
            }
            catch (System.Text.DecoderFallbackException)
            {
                encoding = System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage);
            }
            string text;
            using (StreamReader reader = new StreamReader(document.FullName, encoding, true))
            {
                text = reader.ReadToEnd();
                encoding = reader.CurrentEncoding;
            }
            // Unlike Visual Studio, which formats the text in the open editor with the user's
            // formatting options and leaves the document unsaved, this stub formats with Roslyn's
            // default options and writes the result straight to the file.
            Microsoft.CodeAnalysis.SyntaxNode root = Microsoft.CodeAnalysis.Formatting.Formatter.Format(CSharpSyntaxTree.ParseText(text).GetRoot(), this.workspace);
            File.WriteAllText(document.FullName, root.ToFullString(), encoding);
        }
        #endregion

        #region DTE2 Members
        public Windows Windows => new HostWindows(this.windows);
        public Window ActiveWindow => this.activeWindow;
        public Document ActiveDocument => this.activeWindow == null ? null : this.activeWindow.Document;
        public Solution Solution => this.solution;
        public Commands Commands => this.commands;
        public StatusBar StatusBar => this.statusBar;
        public DTE DTE => this;

        /// <summary>
        /// The one dispatcher: the host's own commands, then the add-ins' named commands.
        /// </summary>
        public void ExecuteCommand(string CommandName, string CommandArgs)
        {
            switch (CommandName)
            {
                case "File.OpenFile":
                    this.OpenFile(CommandArgs.Trim().Trim('"'));
                    break;
                case "Edit.FormatDocument":
                    this.FormatDocument();
                    break;
                // In Visual Studio this saves every modified open document; in this stub it does
                // nothing.
                case "File.SaveAll":
                    // Documents are edited on disk, so no window holds unsaved text.
                    break;
                case "File.Exit":
                    // Visual Studio closes itself on File.Exit; here nothing closes and only the
                    // Exited flag is set.
                    this.Exited = true;
                    break;
                default:
                    this.commands.Run(CommandName, CommandArgs);
                    break;
            }
        }
        #endregion

        #region Members FastFormatter does not call
        public string Name => throw new NotImplementedException();
        public string FileName => throw new NotImplementedException();
        public string Version => throw new NotImplementedException();
        public object CommandBars => throw new NotImplementedException();
        public Events Events => throw new NotImplementedException();
        public AddIns AddIns => throw new NotImplementedException();
        public Window MainWindow => throw new NotImplementedException();
        public vsDisplay DisplayMode { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Properties get_Properties(string Category, string Page) => throw new NotImplementedException();
        public SelectedItems SelectedItems => throw new NotImplementedException();
        public string CommandLineArguments => throw new NotImplementedException();
        public bool get_IsOpenFile(string ViewKind, string FileName) => throw new NotImplementedException();
        public int LocaleID => throw new NotImplementedException();
        public WindowConfigurations WindowConfigurations => throw new NotImplementedException();
        public Documents Documents => throw new NotImplementedException();
        public Globals Globals => throw new NotImplementedException();
        public string FullName => throw new NotImplementedException();
        public bool UserControl { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ObjectExtenders ObjectExtenders => throw new NotImplementedException();
        public Find Find => throw new NotImplementedException();
        public vsIDEMode Mode => throw new NotImplementedException();
        public ItemOperations ItemOperations => throw new NotImplementedException();
        public UndoContext UndoContext => throw new NotImplementedException();
        public Macros Macros => throw new NotImplementedException();
        public object ActiveSolutionProjects => throw new NotImplementedException();
        public DTE MacrosIDE => throw new NotImplementedException();
        public string RegistryRoot => throw new NotImplementedException();
        public DTE Application => throw new NotImplementedException();
        public ContextAttributes ContextAttributes => throw new NotImplementedException();
        public SourceControl SourceControl => throw new NotImplementedException();
        public bool SuppressUI { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Debugger Debugger => throw new NotImplementedException();
        public string Edition => throw new NotImplementedException();
        public ToolWindows ToolWindows => throw new NotImplementedException();
        public void Quit() => throw new NotImplementedException();
        public object GetObject(string Name) => throw new NotImplementedException();
        public Window OpenFile(string ViewKind, string FileName) => throw new NotImplementedException();
        public wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) => throw new NotImplementedException();
        public string SatelliteDllPath(string Path, string Name) => throw new NotImplementedException();
        public uint GetThemeColor(vsThemeColors Element) => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// Prints the text it is given to standard output.
    /// </summary>
    public class HostStatusBar : StatusBar
    {
        private string text = "";

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                // Visual Studio's status bar shows only the latest text, whereas here each
                // assignment prints a further line, trimmed of surrounding white space and line
                // breaks.
                Console.WriteLine(value.Trim());
            }
        }

        #region Members FastFormatter does not call
        public DTE DTE => throw new NotImplementedException();
        public DTE Parent => throw new NotImplementedException();
        public void Clear() => throw new NotImplementedException();
        public void Animate(bool On, object AnimationType) => throw new NotImplementedException();
        public void Progress(bool InProgress, string Label, int AmountCompleted, int Total) => throw new NotImplementedException();
        public void SetXYWidthHeight(int X, int Y, int Width, int Height) => throw new NotImplementedException();
        public void SetLineColumnCharacter(int Line, int Column, int Character) => throw new NotImplementedException();
        public void Highlight(bool Highlight) => throw new NotImplementedException();
        public bool ShowTextUpdates(bool TextUpdates) => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// The add-ins' named commands: "ProgID.Name", run through the add-in's IDTCommandTarget.
    /// </summary>
    public class HostCommands : Commands2
    {
        private readonly Dictionary<string, AddIn> namedCommands = new Dictionary<string, AddIn>();

        public Command AddNamedCommand2(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, object Bitmap, ref object[] ContextUIGUIDs, int vsCommandStatusValue, int CommandStyleFlags, vsCommandControlType ControlType)
        {
            string fullName = AddInInstance.ProgID + "." + Name;
            if (this.namedCommands.ContainsKey(fullName))
            {
                throw new ArgumentException("The command " + fullName + " already exists.");
            }
            this.namedCommands.Add(fullName, AddInInstance);
            // Visual Studio returns the new Command object and uses the button text, tooltip,
            // bitmap, status and style; this stub ignores all of those and returns null.
            return null;
        }

        /// <summary>
        /// Asks the add-in whether the command is enabled, then runs it with args as varIn.
        /// </summary>
        internal void Run(string commandName, string args)
        {
            AddIn addIn;
            if (!this.namedCommands.TryGetValue(commandName, out addIn))
            {
                throw new ArgumentException("Command \"" + commandName + "\" is not valid.");
            }
            IDTCommandTarget target = (IDTCommandTarget)addIn.Object;
            vsCommandStatus status = vsCommandStatus.vsCommandStatusUnsupported;
            object commandText = null;
            target.QueryStatus(commandName, vsCommandStatusTextWanted.vsCommandStatusTextWantedNone, ref status, ref commandText);
            if ((status & vsCommandStatus.vsCommandStatusEnabled) == 0)
            {
                throw new InvalidOperationException("Command \"" + commandName + "\" is not available.");
            }
            object varIn = args;
            object varOut = null;
            bool handled = false;
            target.Exec(commandName, vsCommandExecOption.vsCommandExecOptionDoDefault, ref varIn, ref varOut, ref handled);
        }

        #region Members FastFormatter does not call
        public DTE DTE => throw new NotImplementedException();
        public DTE Parent => throw new NotImplementedException();
        public int Count => throw new NotImplementedException();
        public void Add(string Guid, int ID, ref object Control) => throw new NotImplementedException();
        public void Raise(string Guid, int ID, ref object CustomIn, ref object CustomOut) => throw new NotImplementedException();
        public void CommandInfo(object CommandBarControl, out string Guid, out int ID) => throw new NotImplementedException();
        public Command Item(object index, int ID) => throw new NotImplementedException();
        public IEnumerator GetEnumerator() => throw new NotImplementedException();
        public Command AddNamedCommand(AddIn AddInInstance, string Name, string ButtonText, string Tooltip, bool MSOButton, int Bitmap, ref object[] ContextUIGUIDs, int vsCommandDisabledFlagsValue) => throw new NotImplementedException();
        public object AddCommandBar(string Name, vsCommandBarType Type, object CommandBarParent, int Position) => throw new NotImplementedException();
        public void RemoveCommandBar(object CommandBar) => throw new NotImplementedException();
        public void UpdateCommandUI(bool PerformImmediately) => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// The loaded add-in: its ProgID names its commands and Object is the add-in class.
    /// </summary>
    public class HostAddIn : AddIn
    {
        public HostAddIn(object addInObject)
        {
            this.Object = addInObject;
        }

        public object Object { get; set; }
        public string ProgID => this.Object.GetType().FullName;

        #region Members FastFormatter does not call
        public string Description { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public AddIns Collection => throw new NotImplementedException();
        public string Guid => throw new NotImplementedException();
        public bool Connected { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public DTE DTE => throw new NotImplementedException();
        public string Name => throw new NotImplementedException();
        public string SatelliteDllPath => throw new NotImplementedException();
        public void Remove() => throw new NotImplementedException();
        #endregion
    }
}
