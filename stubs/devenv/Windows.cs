// Stand-in for Visual Studio's document windows: one window and document for each opened file,
// whose text stays on disk. Members FastFormatter does not call throw NotImplementedException.
namespace DevEnv
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using EnvDTE;

    /// <summary>
    /// A copy of the open windows, so a window can be closed while they are enumerated.
    /// </summary>
    public class HostWindows : Windows
    {
        private readonly List<HostWindow> windows;

        internal HostWindows(List<HostWindow> windows)
        {
            this.windows = new List<HostWindow>(windows);
        }

        public int Count => this.windows.Count;
        /// <summary>
        /// Only an integer position counted from 1 works here. Visual Studio's Windows.Item also
        /// takes a window caption as a string, which this cast rejects with an
        /// InvalidCastException.
        /// </summary>
        public Window Item(object index) => this.windows[(int)index - 1];
        public IEnumerator GetEnumerator() => this.windows.GetEnumerator();

        #region Members FastFormatter does not call
        public DTE DTE => throw new NotImplementedException();
        public DTE Parent => throw new NotImplementedException();
        public Window CreateToolWindow(AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) => throw new NotImplementedException();
        public Window CreateLinkedWindowFrame(Window Window1, Window Window2, vsLinkedWindowType Link) => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// The code window of one file.
    /// </summary>
    public class HostWindow : Window
    {
        private readonly Host host;
        private readonly HostProjectItem projectItem;
        private readonly HostDocument document;

        internal HostWindow(Host host, HostProjectItem projectItem)
        {
            this.host = host;
            this.projectItem = projectItem;
            this.document = new HostDocument(this);
        }

        internal string FileName
        {
            get { return this.projectItem.FullPath; }
        }

        public string Kind => "Document";
        public object Object => this.document;
        public string Caption { get => this.projectItem.Name; set => throw new NotImplementedException(); }
        public ProjectItem ProjectItem => this.projectItem;
        public Project Project => this.projectItem.ContainingProject;
        public Document Document => this.document;
        public DTE DTE => this.host;

        public void Activate()
        {
            this.host.Activate(this);
        }

        /// <summary>
        /// The text is on disk already, so saving writes nothing.
        /// </summary>
        public void Close(vsSaveChanges SaveChanges)
        {
            // SaveChanges is ignored and the window is simply removed. In Visual Studio,
            // vsSaveChangesYes saves the document before closing and vsSaveChangesPrompt asks the
            // user.
            this.host.Remove(this);
        }

        #region Members FastFormatter does not call
        public Windows Collection => throw new NotImplementedException();
        public bool Visible { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int Left { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int Top { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int Width { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int Height { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public vsWindowState WindowState { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public vsWindowType Type => throw new NotImplementedException();
        public LinkedWindows LinkedWindows => throw new NotImplementedException();
        public Window LinkedWindowFrame => throw new NotImplementedException();
        public System.IntPtr HWnd => throw new NotImplementedException();
        public string ObjectKind => throw new NotImplementedException();
        public object get_DocumentData(string bstrWhichData) => throw new NotImplementedException();
        public object Selection => throw new NotImplementedException();
        public bool Linkable { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool IsFloating { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public bool AutoHides { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ContextAttributes ContextAttributes => throw new NotImplementedException();
        public void SetFocus() => throw new NotImplementedException();
        public void SetKind(vsWindowType eKind) => throw new NotImplementedException();
        public void Detach() => throw new NotImplementedException();
        public void Attach(System.IntPtr lWindowHandle) => throw new NotImplementedException();
        public void SetSelectionContainer(ref object[] Objects) => throw new NotImplementedException();
        public void SetTabPicture(object Picture) => throw new NotImplementedException();
        #endregion
    }

    public class HostDocument : Document
    {
        private readonly HostWindow window;

        internal HostDocument(HostWindow window)
        {
            this.window = window;
        }

        public string FullName => this.window.FileName;
        public string Name => System.IO.Path.GetFileName(this.window.FileName);
        public string Path => System.IO.Path.GetDirectoryName(this.window.FileName) + System.IO.Path.DirectorySeparatorChar;
        public ProjectItem ProjectItem => this.window.ProjectItem;
        public Window ActiveWindow => this.window;
        /// <summary>
        /// Saved always reads true and drops any value set. In Visual Studio it is false while the
        /// document has unsaved edits, and it can be set.
        /// </summary>
        public bool Saved { get => true; set { } }
        public DTE DTE => this.window.DTE;

        /// <summary>
        /// The text is on disk already, so saving writes nothing.
        /// </summary>
        public vsSaveStatus Save(string FileName)
        {
            // FileName is ignored here. Visual Studio's Document.Save writes the document to that
            // name when one is given.
            return vsSaveStatus.vsSaveSucceeded;
        }

        public void Activate()
        {
            this.window.Activate();
        }

        public void Close(vsSaveChanges Save)
        {
            this.window.Close(Save);
        }

        #region Members FastFormatter does not call
        public string Kind => throw new NotImplementedException();
        public Documents Collection => throw new NotImplementedException();
        public bool ReadOnly { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Windows Windows => throw new NotImplementedException();
        public object Selection => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public object ExtenderNames => throw new NotImplementedException();
        public string ExtenderCATID => throw new NotImplementedException();
        public int IndentSize => throw new NotImplementedException();
        public string Language { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public int TabSize => throw new NotImplementedException();
        public string Type => throw new NotImplementedException();
        public Window NewWindow() => throw new NotImplementedException();
        public bool Redo() => throw new NotImplementedException();
        public bool Undo() => throw new NotImplementedException();
        public object Object(string ModelKind) => throw new NotImplementedException();
        public void PrintOut() => throw new NotImplementedException();
        public void ClearBookmarks() => throw new NotImplementedException();
        public bool MarkText(string Pattern, int Flags) => throw new NotImplementedException();
        public bool ReplaceText(string FindText, string ReplaceText, int Flags) => throw new NotImplementedException();
        #endregion
    }
}
