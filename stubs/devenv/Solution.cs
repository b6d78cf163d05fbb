// Stand-in for Visual Studio's solution model: a .sln on disk read into C# projects, web sites
// and solution folders, whose items are the files under each project's folder. Members
// FastFormatter does not call throw NotImplementedException.
namespace DevEnv
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using EnvDTE;

    /// <summary>
    /// The open solution: its top-level projects, with nested ones under solution folders.
    /// </summary>
    public class HostSolution : Solution
    {
        #region Fields
        private const string SolutionFolderKind = "{2150E333-8FDC-42A3-9474-1A3956D46DE8}";
        private const string WebSiteKind = "{E24C65DC-7377-472B-9ABA-BC803B73C61A}";
        private static readonly Regex ProjectLine = new Regex("^Project\\(\"(\\{[^}]+\\})\"\\)\\s*=\\s*\"([^\"]*)\"\\s*,\\s*\"([^\"]*)\"\\s*,\\s*\"(\\{[^}]+\\})\"");
        private static readonly Regex NestedLine = new Regex("^\\s*(\\{[^}]+\\})\\s*=\\s*(\\{[^}]+\\})\\s*$");
        private readonly Host host;
        private List<HostProject> projects = new List<HostProject>();
        private List<HostProject> allProjects = new List<HostProject>();
        private string fullName = "";
        #endregion

        internal HostSolution(Host host)
        {
            this.host = host;
        }

        /// <summary>
        /// Reads the .sln: each Project line, then NestedProjects puts projects in their folders.
        /// </summary>
        public void Open(string FileName)
        {
            this.fullName = System.IO.Path.GetFullPath(FileName);
            string folder = System.IO.Path.GetDirectoryName(this.fullName);
            Dictionary<string, HostProject> byGuid = new Dictionary<string, HostProject>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> parents = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            bool inNestedProjects = false;
            foreach (string line in File.ReadAllLines(this.fullName))
            {
                Match match = ProjectLine.Match(line);
                if (match.Success)
                {
                    string kind = match.Groups[1].Value.ToUpperInvariant();
                    string path = System.IO.Path.Combine(folder, match.Groups[3].Value.Replace('\\', System.IO.Path.DirectorySeparatorChar));
                    HostProject project;
                    if (kind == SolutionFolderKind)
                    {
                        project = HostProject.SolutionFolder(this.host, match.Groups[2].Value);
                    }
                    else if (kind == WebSiteKind)
                    {
                        project = HostProject.WebSite(this.host, match.Groups[2].Value, System.IO.Path.GetFullPath(path));
                    }
                    else
                    {
                        // Every project line whose kind is neither a solution folder nor a web
                        // site becomes a project with the C# project kind, whatever kind the line
                        // names; Visual Studio reports each project's own kind.
                        project = HostProject.ProjectFile(this.host, match.Groups[2].Value, System.IO.Path.GetFullPath(path));
                    }
                    byGuid[match.Groups[4].Value] = project;
                    continue;
                }
                if (line.Trim().StartsWith("GlobalSection(NestedProjects)"))
                {
                    inNestedProjects = true;
                }
                else if (line.Trim() == "EndGlobalSection")
                {
                    inNestedProjects = false;
                }
                else if (inNestedProjects && NestedLine.IsMatch(line))
                {
                    Match nested = NestedLine.Match(line);
                    parents[nested.Groups[1].Value] = nested.Groups[2].Value;
                }
            }

            this.allProjects = byGuid.Values.ToList();
            this.projects = new List<HostProject>();
            foreach (KeyValuePair<string, HostProject> entry in byGuid)
            {
                string parent;
                if (parents.TryGetValue(entry.Key, out parent) && byGuid.ContainsKey(parent))
                {
                    byGuid[parent].AddSubProject(entry.Value);
                }
                else
                {
                    this.projects.Add(entry.Value);
                }
            }
        }

        public Projects Projects => new HostProjects(this.projects);
        public string FullName => this.fullName;
        public string FileName => this.fullName;
        public bool IsOpen => this.fullName.Length > 0;
        public int Count => this.projects.Count;
        public Project Item(object index) => HostProjects.Find(this.projects, index);
        public IEnumerator GetEnumerator() => this.projects.GetEnumerator();

        /// <summary>
        /// The item of any project whose file is fileName, or null.
        /// </summary>
        public ProjectItem FindProjectItem(string FileName)
        {
            foreach (HostProject project in this.allProjects)
            {
                ProjectItem projectItem = HostProjectItems.Find(project.ProjectItems, System.IO.Path.GetFullPath(FileName));
                if (projectItem != null)
                {
                    return projectItem;
                }
            }
            return null;
        }

        #region Members FastFormatter does not call
        public DTE DTE => throw new NotImplementedException();
        public DTE Parent => throw new NotImplementedException();
        public Properties Properties => throw new NotImplementedException();
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string get_TemplatePath(string ProjectType) => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Globals Globals => throw new NotImplementedException();
        public AddIns AddIns => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public object ExtenderNames => throw new NotImplementedException();
        public string ExtenderCATID => throw new NotImplementedException();
        public SolutionBuild SolutionBuild => throw new NotImplementedException();
        public void SaveAs(string FileName) => throw new NotImplementedException();
        public Project AddFromTemplate(string FileName, string Destination, string ProjectName, bool Exclusive) => throw new NotImplementedException();
        public Project AddFromFile(string FileName, bool Exclusive) => throw new NotImplementedException();
        public void Close(bool SaveFirst) => throw new NotImplementedException();
        public void Remove(Project proj) => throw new NotImplementedException();
        public void Create(string Destination, string Name) => throw new NotImplementedException();
        public string ProjectItemsTemplatePath(string ProjectKind) => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// A list of projects; Item takes a 1-based index or a name.
    /// </summary>
    public class HostProjects : Projects
    {
        private readonly List<HostProject> projects;

        internal HostProjects(List<HostProject> projects)
        {
            this.projects = new List<HostProject>(projects);
        }

        internal static Project Find(List<HostProject> projects, object index)
        {
            if (index is int)
            {
                return projects[(int)index - 1];
            }
            HostProject project = projects.FirstOrDefault(p => p.Name == (string)index);
            if (project == null)
            {
                throw new ArgumentException("There is no project " + index + ".");
            }
            return project;
        }

        public int Count => this.projects.Count;
        public Project Item(object index) => Find(this.projects, index);
        public IEnumerator GetEnumerator() => this.projects.GetEnumerator();

        #region Members FastFormatter does not call
        public DTE Parent => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public Properties Properties => throw new NotImplementedException();
        public string Kind => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// A project of the solution: a project file, a web site, a solution folder, or the
    /// miscellaneous files, whose FullName is "".
    /// </summary>
    public class HostProject : Project
    {
        #region Fields
        private const string SolutionFolderKind = "{66A26720-8FB5-11D2-AA7E-00C04F688DDE}";
        private const string MiscellaneousKind = "{66A2671D-8FB5-11D2-AA7E-00C04F688DDE}";
        private readonly Host host;
        private readonly string name;
        private readonly string fileName;
        private readonly string folder;
        private readonly string kind;
        private readonly object automationObject;
        private HostProjectItems projectItems;
        #endregion

        private HostProject(Host host, string name, string fileName, string folder, string kind, object automationObject)
        {
            this.host = host;
            this.name = name;
            this.fileName = fileName;
            this.folder = folder;
            this.kind = kind;
            this.automationObject = automationObject;
        }

        internal static HostProject ProjectFile(Host host, string name, string fileName)
        {
            return new HostProject(host, name, fileName, System.IO.Path.GetDirectoryName(fileName), "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}", null);
        }

        internal static HostProject WebSite(Host host, string name, string folder)
        {
            folder = folder.TrimEnd(System.IO.Path.DirectorySeparatorChar);
            return new HostProject(host, name, folder, folder, "{E24C65DC-7377-472B-9ABA-BC803B73C61A}", new HostWebSite());
        }

        internal static HostProject SolutionFolder(Host host, string name)
        {
            HostProject project = new HostProject(host, name, "", null, SolutionFolderKind, null);
            project.projectItems = new HostProjectItems(project);
            return project;
        }

        /// <summary>
        /// The miscellaneous files project, holding the opened files that no project holds.
        /// </summary>
        internal static HostProject Miscellaneous(Host host)
        {
            HostProject project = new HostProject(host, "Miscellaneous Files", "", null, MiscellaneousKind, null);
            project.projectItems = new HostProjectItems(project);
            return project;
        }

        internal void AddSubProject(HostProject subProject)
        {
            this.projectItems.Add(new HostProjectItem(this.host, this, null, subProject));
        }

        internal HostProjectItem AddFile(string fileName)
        {
            HostProjectItem projectItem = new HostProjectItem(this.host, this, fileName, null);
            this.projectItems.Add(projectItem);
            return projectItem;
        }

        /// <summary>
        /// Setting the name throws NotImplementedException in this stub, unlike Visual Studio,
        /// which renames the project.
        /// </summary>
        public string Name { get => this.name; set => throw new NotImplementedException(); }
        public string FileName => this.fileName;
        public string FullName => this.fileName;
        /// <summary>
        /// UniqueName is the full path of the project file in this stub, unlike Visual Studio,
        /// which gives it relative to the solution's folder when the project lies under that
        /// folder.
        /// </summary>
        public string UniqueName => this.fileName;
        public string Kind => this.kind;
        /// <summary>
        /// A project file or a solution folder gives null here; Visual Studio gives the project's
        /// own automation object, such as a VSProject for a C# project or a SolutionFolder for a
        /// solution folder.
        /// </summary>
        public object Object => this.automationObject;
        public DTE DTE => this.host;

        /// <summary>
        /// FullPath is the project's folder with a trailing separator; a solution folder and the
        /// miscellaneous files have no properties.
        /// </summary>
        public Properties Properties
        {
            get
            {
                if (this.folder == null)
                {
                    return null;
                }
                // Only FullPath is offered, so asking for any other project property makes
                // HostProperties.Item throw ArgumentException; Visual Studio gives a project many
                // more properties.
                return new HostProperties(this, new Dictionary<string, object> { { "FullPath", this.folder + System.IO.Path.DirectorySeparatorChar } });
            }
        }

        public ProjectItems ProjectItems
        {
            get
            {
                if (this.projectItems == null)
                {
                    // Items are read from the files and folders on disk under the project's
                    // folder, not from the project file, so files the project leaves out still
                    // show up; Visual Studio lists the items the project file includes.
                    this.projectItems = HostProjectItems.FromFolder(this.host, this, this.folder);
                }
                return this.projectItems;
            }
        }

        #region Members FastFormatter does not call
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public Projects Collection => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public object ExtenderNames => throw new NotImplementedException();
        public string ExtenderCATID => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ConfigurationManager ConfigurationManager => throw new NotImplementedException();
        public Globals Globals => throw new NotImplementedException();
        public ProjectItem ParentProjectItem => throw new NotImplementedException();
        public CodeModel CodeModel => throw new NotImplementedException();
        public void SaveAs(string NewFileName) => throw new NotImplementedException();
        public void Save(string FileName) => throw new NotImplementedException();
        public void Delete() => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// The automation object of a web-site project.
    /// </summary>
    public class HostWebSite : VsWebSite.VSWebSite
    {
    }

    /// <summary>
    /// The items of a project or folder; Item takes a 1-based index or a name.
    /// </summary>
    public class HostProjectItems : ProjectItems
    {
        private readonly List<HostProjectItem> items = new List<HostProjectItem>();
        private readonly Project containingProject;

        internal HostProjectItems(Project containingProject)
        {
            this.containingProject = containingProject;
        }

        /// <summary>
        /// The files and sub-folders of folder, in name order; bin, obj and the project file
        /// itself are left out.
        /// </summary>
        internal static HostProjectItems FromFolder(Host host, HostProject project, string folder)
        {
            HostProjectItems projectItems = new HostProjectItems(project);
            List<string> entries = Directory.GetFileSystemEntries(folder).ToList();
            entries.Sort(StringComparer.Ordinal);
            foreach (string entry in entries)
            {
                string name = System.IO.Path.GetFileName(entry);
                bool isFolder = Directory.Exists(entry);
                if ((isFolder && (name.Equals("bin", StringComparison.OrdinalIgnoreCase) || name.Equals("obj", StringComparison.OrdinalIgnoreCase)))
                    || entry == project.FileName)
                {
                    continue;
                }
                projectItems.Add(new HostProjectItem(host, project, entry, null));
            }
            return projectItems;
        }

        /// <summary>
        /// The item among these, or their children, whose file is fullPath; or null.
        /// </summary>
        internal static ProjectItem Find(ProjectItems projectItems, string fullPath)
        {
            if (projectItems != null)
            {
                foreach (HostProjectItem projectItem in projectItems)
                {
                    if (projectItem.FullPath == fullPath)
                    {
                        return projectItem;
                    }
                    ProjectItem found = Find(projectItem.ProjectItems, fullPath);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }
            return null;
        }

        internal void Add(HostProjectItem projectItem)
        {
            this.items.Add(projectItem);
        }

        public int Count => this.items.Count;
        public Project ContainingProject => this.containingProject;
        public IEnumerator GetEnumerator() => this.items.GetEnumerator();

        public ProjectItem Item(object index)
        {
            if (index is int)
            {
                return this.items[(int)index - 1];
            }
            return this.items.First(i => i.Name == (string)index);
        }

        #region Members FastFormatter does not call
        public object Parent => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        public string Kind => throw new NotImplementedException();
        public ProjectItem AddFromFile(string FileName) => throw new NotImplementedException();
        public ProjectItem AddFromTemplate(string FileName, string Name) => throw new NotImplementedException();
        public ProjectItem AddFromDirectory(string Directory) => throw new NotImplementedException();
        public ProjectItem AddFolder(string Name, string Kind) => throw new NotImplementedException();
        public ProjectItem AddFromFileCopy(string FilePath) => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// A file, a folder (of the folder kind that FastFormatter tests), or a solution folder's
    /// entry whose SubProject is a nested project.
    /// </summary>
    public class HostProjectItem : ProjectItem
    {
        #region Fields
        private const string FileKind = "{6BB5F8EE-4483-11D3-8BCF-00C04F8EC28C}";
        private const string FolderKind = "{6BB5F8EF-4483-11D3-8BCF-00C04F8EC28C}";
        private const string SubProjectKind = "{66A26722-8FB5-11D2-AA7E-00C04F688DDE}";
        private readonly Host host;
        private readonly HostProject containingProject;
        private readonly string fullPath;
        private readonly HostProject subProject;
        private HostProjectItems projectItems;
        #endregion

        internal HostProjectItem(Host host, HostProject containingProject, string fullPath, HostProject subProject)
        {
            this.host = host;
            this.containingProject = containingProject;
            this.fullPath = fullPath;
            this.subProject = subProject;
        }

        internal string FullPath
        {
            get { return this.fullPath; }
        }

        private bool IsFolder
        {
            get { return this.fullPath != null && Directory.Exists(this.fullPath); }
        }

        /// <summary>
        /// Setting the name throws NotImplementedException in this stub, unlike Visual Studio,
        /// which renames the item.
        /// </summary>
        public string Name
        {
            get => this.subProject != null ? this.subProject.Name : System.IO.Path.GetFileName(this.fullPath);
            set => throw new NotImplementedException();
        }
        public string Kind => this.subProject != null ? SubProjectKind : (this.IsFolder ? FolderKind : FileKind);
        public object Object => this;
        public Project SubProject => this.subProject;
        public Project ContainingProject => this.containingProject;
        public DTE DTE => this.host;

        public Document Document
        {
            get
            {
                HostWindow window = this.OpenedWindow;
                return window == null ? null : window.Document;
            }
        }

        /// <summary>
        /// The window this file is open in, or null.
        /// </summary>
        private HostWindow OpenedWindow
        {
            get { return this.host.WindowList.FirstOrDefault(w => w.FileName == this.fullPath); }
        }

        /// <summary>
        /// FullPath (a folder's with a trailing separator) and Extension.
        /// </summary>
        public Properties Properties
        {
            get
            {
                if (this.fullPath == null)
                {
                    return null;
                }
                Dictionary<string, object> values = new Dictionary<string, object>();
                // Only FullPath and Extension are offered, so any other name makes
                // HostProperties.Item throw ArgumentException; Visual Studio gives a project item
                // many more properties.
                values.Add("FullPath", this.IsFolder ? this.fullPath + System.IO.Path.DirectorySeparatorChar : this.fullPath);
                values.Add("Extension", this.IsFolder ? "" : System.IO.Path.GetExtension(this.fullPath));
                return new HostProperties(this, values);
            }
        }

        /// <summary>
        /// A folder's files and sub-folders; a file has none.
        /// </summary>
        public ProjectItems ProjectItems
        {
            get
            {
                if (this.projectItems == null)
                {
                    this.projectItems = this.IsFolder ? HostProjectItems.FromFolder(this.host, this.containingProject, this.fullPath) : new HostProjectItems(this.containingProject);
                }
                return this.projectItems;
            }
        }

        /// <summary>
        /// Gives the file's document window, opening it if needed, or null for the designer view.
        /// </summary>
        public Window Open(string ViewKind)
        {
            if (ViewKind == Constants.vsViewKindDesigner)
            {
                return null;
            }
            // Every view kind but the designer gets the one window kept for this file, whatever
            // view was asked for; Visual Studio opens a window in the view asked for.
            HostWindow window = this.OpenedWindow;
            if (window == null)
            {
                window = new HostWindow(this.host, this);
                this.host.WindowList.Add(window);
            }
            return window;
        }

        #region Members FastFormatter does not call
        public bool IsDirty { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public string get_FileNames(short index) => throw new NotImplementedException();
        public short FileCount => throw new NotImplementedException();
        public ProjectItems Collection => throw new NotImplementedException();
        public bool get_IsOpen(string ViewKind) => throw new NotImplementedException();
        public object get_Extender(string ExtenderName) => throw new NotImplementedException();
        public object ExtenderNames => throw new NotImplementedException();
        public string ExtenderCATID => throw new NotImplementedException();
        public bool Saved { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public ConfigurationManager ConfigurationManager => throw new NotImplementedException();
        public FileCodeModel FileCodeModel => throw new NotImplementedException();
        public bool SaveAs(string NewFileName) => throw new NotImplementedException();
        public void Remove() => throw new NotImplementedException();
        public void ExpandView() => throw new NotImplementedException();
        public void Save(string FileName) => throw new NotImplementedException();
        public void Delete() => throw new NotImplementedException();
        #endregion
    }

    /// <summary>
    /// Named values; Item matches names without regard to case.
    /// </summary>
    public class HostProperties : Properties
    {
        private readonly object parent;
        private readonly Dictionary<string, object> values;

        internal HostProperties(object parent, Dictionary<string, object> values)
        {
            this.parent = parent;
            this.values = new Dictionary<string, object>(values, StringComparer.OrdinalIgnoreCase);
        }

        public object Parent => this.parent;
        public int Count => this.values.Count;
        public IEnumerator GetEnumerator() => this.values.Keys.Select(k => new HostProperty(this, k)).GetEnumerator();

        public Property Item(object index)
        {
            string name = index as string;
            // Only a name selects a property, so an integer index throws ArgumentException here,
            // while Visual Studio also takes a 1-based index.
            if (name == null || !this.values.ContainsKey(name))
            {
                throw new ArgumentException("There is no property " + index + ".");
            }
            return new HostProperty(this, name);
        }

        internal object GetValue(string name)
        {
            return this.values[name];
        }

        internal void SetValue(string name, object value)
        {
            this.values[name] = value;
        }

        #region Members FastFormatter does not call
        public object Application => throw new NotImplementedException();
        public DTE DTE => throw new NotImplementedException();
        #endregion
    }

    public class HostProperty : Property
    {
        private readonly HostProperties properties;
        private readonly string name;

        internal HostProperty(HostProperties properties, string name)
        {
            this.properties = properties;
            this.name = name;
        }

        public string Name { get => this.name; set => throw new NotImplementedException(); }
        public Properties Parent => this.properties;

        public object Value
        {
            get { return this.properties.GetValue(this.name); }
            // A set value lives only in this HostProperties, and Project.Properties and
            // ProjectItem.Properties build a new one on each read, so the next read there gives
            // the old value again; in Visual Studio, setting a writable property changes the
            // project or item.
            set { this.properties.SetValue(this.name, value); }
        }

        public void let_Value(object lppvReturn)
        {
            this.Value = lppvReturn;
        }

        #region Members FastFormatter does not call
        public object get_IndexedValue(object Index1, object Index2, object Index3, object Index4) => throw new NotImplementedException();
        public void set_IndexedValue(object Index1, object Index2, object Index3, object Index4, object Val) => throw new NotImplementedException();
        public short NumIndices => throw new NotImplementedException();
        public object Application => throw new NotImplementedException();
        public Properties Collection => throw new NotImplementedException();
        public object Object { get => throw new NotImplementedException(); set => throw new NotImplementedException(); }
        public DTE DTE => throw new NotImplementedException();
        #endregion
    }
}
