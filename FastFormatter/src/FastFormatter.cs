/*
 * Formats every C# file in the selected IDE projects by opening each one, running the IDE's Format
 * Document command and closing it with its changes saved, and can insert a header into each file
 * first. Control runs from StartFormatting(): it closes and records the open document windows,
 * walks the projects and files, reopens the windows, then reactivates the file that was current.
 * Settings holds the shared static configuration; the Formatter constructor writes it to an XML
 * file and ReadSettings loads it back. Progress goes out through OnProcessStatusChange as a
 * percentage plus text, and a licence check can stop processing partway through a run.
 */
namespace FastFormatter
{
    using System;
    using EnvDTE;
    using System.Diagnostics;
    using System.IO;
    using System.Text.RegularExpressions;
    using EnvDTE80;
    using System.Collections;
    using System.Xml;

    #region ProcessStatusEventArgs

    /// <summary>
    /// Carries one progress update to OnProcessStatusChange subscribers: a percentage (0 to 100, as
    /// laid out by Formatter) and text to append to the status log.
    /// </summary>
    [Serializable]
    class ProcessStatusEventArgs : EventArgs
    {
        public readonly int percentComplete;
        public readonly string statusDetail;

        public ProcessStatusEventArgs(int percentComplete, string statusDetail)
        {
            this.percentComplete = percentComplete;
            this.statusDetail = statusDetail;
        }
    }
    #endregion
	
	/// <summary>
	/// One instance drives a run; totalFilesProcessed and totalErrors build up over every
	/// StartFormatting call on the same instance and feed both the final summary and the trial
	/// limit.
	/// </summary>
	class Formatter
    {

        /// <summary>
        /// Building a Formatter at once writes the current static Settings to disk, so any values
        /// set before construction are persisted.
        /// </summary>
        public Formatter(DTE2 applicationObject)
        {
            this.applicationObject = applicationObject;
            SaveSettings();
        }

        /// <summary>
        /// Rewrites the whole settings file: any old copy is deleted and a fresh document with four
        /// children in a fixed order is saved to the same folder and file name that GetSettingsFile
        /// reads.
        /// </summary>
        void SaveSettings()
        {
            // save the settings to the disk
            string fileName = "FFSettings.xml";
            string filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\FF\\";
            // if the directory doesn't exist, then create it
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }
            string fullSettingsFileName = filePath + fileName;

            if (System.IO.File.Exists(fullSettingsFileName))
            {
                System.IO.File.Delete(fullSettingsFileName);
            }

            XmlDocument settingsDocument = new XmlDocument();
            XmlDeclaration declaration = settingsDocument.CreateXmlDeclaration("1.0", "utf-8", null);
            XmlElement root = settingsDocument.CreateElement("FastFormatter");
            // DocumentElement is still null here, so the declaration is inserted at the end of the
            // empty document and the root appended next lands after it.
            settingsDocument.InsertBefore(declaration, settingsDocument.DocumentElement);
            settingsDocument.AppendChild(root);

            XmlElement headerElement = settingsDocument.CreateElement("Header");
            XmlElement insertHeaderElement = settingsDocument.CreateElement("InsertHeader");
            XmlElement regularExpressionElement = settingsDocument.CreateElement("RegularExpression");
            XmlElement useRegularExpressionElement = settingsDocument.CreateElement("UseRegularExpression");

            // The template and pattern go into CDATA so markup characters in them survive
            // unescaped; the flags use bool.ToString(), giving "True" or "False", which is what
            // ReadSettings compares against.
            XmlCDataSection cdataHeader = settingsDocument.CreateCDataSection(Settings.HeaderTemplate);
            XmlText insertHeaderText = settingsDocument.CreateTextNode(Settings.InsertHeaderFlag.ToString());
            XmlCDataSection cdataRegExpression = settingsDocument.CreateCDataSection(Settings.HeaderRegExpression);
            XmlText useRegularExpressionText = settingsDocument.CreateTextNode(Settings.RegExpressionFlag.ToString());

            root.AppendChild(headerElement);
            root.AppendChild(insertHeaderElement);
            root.AppendChild(regularExpressionElement);
            root.AppendChild(useRegularExpressionElement);

            headerElement.AppendChild(cdataHeader);
            insertHeaderElement.AppendChild(insertHeaderText);
            regularExpressionElement.AppendChild(cdataRegExpression);
            useRegularExpressionElement.AppendChild(useRegularExpressionText);

            settingsDocument.Save(fullSettingsFileName);
        }

        /// <summary>
        /// The order matters: the design state is read before SaveAllWindows closes the active
        /// window, and the reactivation comes last so the former current file ends on top. Progress
        /// runs 0 to 10 while closing windows, 10 to 90 across projects, 90 to 100 while reopening.
        /// </summary>
        internal void StartFormatting()
        {
            FireStatusChangeEvent(0, "Starting formatting...\r\n");
            SetIsDesign();

            SaveAllWindows();
            ProcessAllProjects();
            RestoreAllWindows();
            RestoreCurrentlyActiveWindow();

            FireStatusChangeEvent(100, "\r\nFinished formatting..." + totalFilesProcessed + " files processed..." + totalErrors + " errors");
        }

        /// <summary>
        /// Sets isDesign when the active window shows a designer surface or a web site page, so
        /// RestoreCurrentlyActiveWindow can reopen that file in the same view.
        /// </summary>
        private void SetIsDesign()
        {
            if (applicationObject != null && applicationObject.ActiveWindow != null && applicationObject.ActiveWindow.Object != null)
            {
                if (applicationObject.ActiveWindow.Object is System.ComponentModel.Design.IDesignerHost
                    || VSWebSiteDesign(applicationObject.ActiveWindow))
                {
                    isDesign = true;
                }
            }
        }

        /// <summary>
        /// A window counts as a designer when its project is a web site and its caption ends in
        /// ".aspx" or ".master"; any other caption returns false.
        /// </summary>
        private bool VSWebSiteDesign(EnvDTE.Window window)
        {
            if (window.Project != null && window.Project.Object != null && window.Project.Object is VsWebSite.VSWebSite && window.Caption != null)
            {
                if (window.Caption.EndsWith(".aspx") || window.Caption.EndsWith(".master"))
                {
                    return true;
                }

            }
            return false;
        }

        private void ProcessAllProjects()
        {
            // Integer share of the 80 points reserved for projects, e.g. 3 selected projects give
            // 26 points each.
            statusBarBlock = GetStatusBarBlock(Settings.SelectedProjectArrayIndices.Count);

            for (int i = 0; i < Settings.SelectedProjectArrayIndices.Count; i++)
            {
                // authorized is cleared by StartFormatting once the file limit is hit, which ends
                // the loop with later projects untouched.
                if (!authorized)
                {
                    break;
                }
                ProcessProject(i);
            }
        }

        /// <summary>
        /// selectedProjectIndex is a position in SelectedProjectArrayIndices; the boxed int stored
        /// there is the index into ProjectArray.
        /// </summary>
        private void ProcessProject(int selectedProjectIndex)
        {
            int arrayIndex = (int)Settings.SelectedProjectArrayIndices[selectedProjectIndex];
            EnvDTE.Project project = (EnvDTE.Project)Settings.ProjectArray[arrayIndex];

            ArrayList codeFileArray = new ArrayList();
            FindAllFiles(project.ProjectItems, codeFileArray);

            float fileStatusBarBlock = GetFileStatusBarBlock(codeFileArray.Count);

            for (int fileIndex = 0; fileIndex < codeFileArray.Count; fileIndex++)
            {
                if (!authorized)
                {
                    break;
                }
                ProcessFile(selectedProjectIndex, codeFileArray, fileStatusBarBlock, fileIndex);
            }

            if (authorized)
            {
                // Reports the end of this project's slice, e.g. the second of 3 projects with 26
                // points each gives (1 + 1) * 26 + 10 = 62.
                FireStatusChangeEvent((selectedProjectIndex + 1) * statusBarBlock + 10, "\r\nProject " + project.Name + " completed...\r\n");
            }
        }

        private void ProcessFile(int selectedProjectIndex, ArrayList codeFileArray, float fileStatusBarBlock, int fileIndex)
        {
            FormatFileObject fileObject = (FormatFileObject)codeFileArray[fileIndex];
            string fileName = fileObject.FileName;
            EnvDTE.ProjectItem fileProjectitem = fileObject.FileProjectItem;

            // Offset for this file: earlier projects plus earlier files plus the 10 points used by
            // window closing, e.g. project index 1, block 26, 4 files (6.5 each), file index 2
            // gives 26 + 13 + 10 = 49.
            statusBarFileBlock = (int)((selectedProjectIndex * statusBarBlock + fileStatusBarBlock * fileIndex) + 10);
            StartFormatting(fileName, fileProjectitem, false);
        }

        /// <summary>
        /// Records each document window (project item plus designer flag) in opening order and
        /// closes it with changes saved, so files are formatted from a closed state; a failure on
        /// one window is swallowed and the loop moves on.
        /// </summary>
        private void SaveAllWindows()
        {
            if (applicationObject.Windows != null)
            {
                int windowCount = applicationObject.Windows.Count;
                // Spreads the first 10 percent over all windows, e.g. 5 windows give 2 points each
                // and the window at index 3 reports 6; non-document windows still advance
                // currentWindow.
                float statusBarBlock = (float)10 / windowCount;
                int currentWindow = 0;
                foreach (EnvDTE.Window window in applicationObject.Windows)
                {
                    try
                    {
                        if (window.Kind.Equals("Document") && window.Object != null)
                        {
                            bool isDesignWindow = false;
                            if (window.Object is System.ComponentModel.Design.IDesignerHost
                                    || VSWebSiteDesign(window))
                            {
                                isDesignWindow = true;
                            }

                            openedWindows.Add(new OpenWindow(window.ProjectItem, isDesignWindow));
                            window.Close(vsSaveChanges.vsSaveChangesYes);
                            FireStatusChangeEvent((int)(statusBarBlock * currentWindow), "");
                        }
                    }
                    catch (Exception)
                    {
                    }
                    currentWindow++;
                }
            }
        }

        /// <summary>
        /// Reopens the recorded windows last-to-first, and each failure is skipped. Progress starts
        /// at 90, e.g. 4 windows give 2.5 points each, so the third one reopened reports 92.
        /// </summary>
        private void RestoreAllWindows()
        {
            int windowCount = 0;
            float statusBarBlock = (float)10 / openedWindows.Count;
            for (int i = openedWindows.Count - 1; i >= 0; i--)
            {
                try
                {
                    OpenWindow window = (OpenWindow)openedWindows[i];
                    ActivateWindow(window.WindowProjectItem, window.IsDesigner);
                    FireStatusChangeEvent((int)(90 + (statusBarBlock * windowCount)), "");
                }
                catch (Exception)
                {
                }
                windowCount++;
            }
        }

        /// <summary>
        /// Opens the designer or code view as asked; if that view yields no window it falls back to
        /// the primary view, and the window is activated only when it has an object. Items whose
        /// Object is null are left alone.
        /// </summary>
        private void ActivateWindow(EnvDTE.ProjectItem projectItem, bool isDesigner)
        {
            EnvDTE.Window window = null;
            if (projectItem.Object != null)
            {
                if (isDesigner)
                {
                    window = projectItem.Open(EnvDTE.Constants.vsViewKindDesigner);
                }
                else
                {
                    window = projectItem.Open(EnvDTE.Constants.vsViewKindCode);
                }

                if (window == null)
                { // if there there was no window, then try the primary. There might not be a code behind.
                    window = projectItem.Open(EnvDTE.Constants.vsViewKindPrimary);
                }

                if (window != null)
                {
                    if (window.Object != null)
                    {
                        window.Activate();
                    }
                }
            }
        }

        private void RestoreCurrentlyActiveWindow()
        {
            // Only the first closed window whose full path matches Settings.CurrentFileName is
            // reopened, in the view given by isDesign; if none matches, nothing is activated.
            foreach (OpenWindow openWindow in openedWindows)
            {
                EnvDTE.ProjectItem projectItem = openWindow.WindowProjectItem;
                if (projectItem.Object != null)
                {
                    string fullPath = (string)projectItem.Properties.Item("FullPath").Value;
                    if (fullPath.Equals(Settings.CurrentFileName))
                    {
                        ActivateWindow(projectItem, isDesign);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handles one file, either from the project loops or on its own when fileOnlyFlag is true.
        /// The licence check comes first, and the counter rises even for missing or read-only
        /// files, so those also count toward the trial limit.
        /// </summary>
        internal void StartFormatting(string fileName, EnvDTE.ProjectItem fileProjectitem, bool fileOnlyFlag)
        {
            if (IsAuthorized())
            {
                totalFilesProcessed++;
                string message = "";
                // check to ensure file is real
                if (System.IO.File.Exists(fileName) == false)
                {
                    message = "ERROR...file does not exist...it may have been deleted, renamed, or moved";
                    totalErrors++;
                }
                else if ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) > 0)
                {
                    message = "ERROR...file is read-only";
                    totalErrors++;
                }
                else
                {
                    // The header goes in before formatting so that Format Document also reindents
                    // the inserted text.
                    message += UpdateHeader(
                        fileName,
                        fileProjectitem,
                        fileOnlyFlag
                        );

                    message += FormatFile(fileProjectitem);
                }

                // Logs only the part after the last backslash; with no backslash LastIndexOf
                // returns -1 and the whole name is used.
                FireStatusChangeEvent(statusBarFileBlock, "\r\n" + fileName.Substring(fileName.LastIndexOf("\\") + 1) + "..." + message);

                // A single-file run has no window restore pass, so the file is reopened in code
                // view here and the 100 percent message is sent.
                if (fileOnlyFlag)
                {
                    ActivateWindow(fileProjectitem, false);
                    FireStatusChangeEvent(100, "\r\nFinished formatting file " + fileName.Substring(fileName.LastIndexOf("\\") + 1) + "..." + totalErrors + " errors");
                }
            }
            else
            {
                // Clearing authorized stops both loops in ProcessAllProjects and ProcessProject;
                // the shown limit falls back to 10 when there is no security manager, matching
                // IsAuthorized.
                authorized = false;
                int trialLimit = Connect.AppSecurityManager != null ? Connect.AppSecurityManager.TrialCount : 10;
                FireStatusChangeEvent(90, string.Format("\r\n\r\nSome files were NOT processed. The trial version of {0} is limited to {1} files.\r\n", "Fast Formatter", trialLimit));
            }
        }

        /// <summary>
        /// Does nothing unless InsertHeaderFlag is set. A false return from Insert counts as an
        /// error, and the header's StatusMessage becomes this file's message.
        /// </summary>
        private string UpdateHeader(string fileName, EnvDTE.ProjectItem fileProjectitem, bool fileOnlyFlag)
        {
            string message = "";
            if (Settings.InsertHeaderFlag)
            {
                string projectPath = GetProjectPath(fileName, fileProjectitem);
                if (fileOnlyFlag)
                {
                    // save the file because the header will be updated, the project path and file name will be wrong
                    if (System.IO.File.Exists(fileName))
                    {
                        // In a single-file run the active document is saved before the header is
                        // written to disk, so the file on disk is current when the header is
                        // inserted.
                        applicationObject.ActiveDocument.Save(fileName);
                    }
                }
                Header updateHeader = new Header();
                if (!updateHeader.Insert(fileName, projectPath))
                {
                    totalErrors++;
                }
                message = updateHeader.StatusMessage;
            }
            return message;
        }

        #region Get File Paths

        /// <summary>
        /// Returns the folder used for the header: for an unsaved project (empty FullName) whose
        /// file is the active document it is that document's folder, otherwise the project's
        /// "fullpath" property, or null when the project has no properties.
        /// </summary>
        private string GetProjectPath(string fileName, EnvDTE.ProjectItem fileProjectitem)
        {
            string projectPath = null;
            string projectFileName = fileProjectitem.ContainingProject.FullName;

            // if the project name is empty and the document is active, then the file comes from the command bar in an unsaved project
            if (projectFileName.Equals("") && applicationObject.ActiveDocument.FullName.Equals(fileName))
            {
                projectPath = applicationObject.ActiveDocument.Path;

            }
            else
            {
                // if the project file has been saved, then there should BE a project name and thus a project path
                if (fileProjectitem.ContainingProject.Properties != null)
                {
                    projectPath = fileProjectitem.ContainingProject.Properties.Item("fullpath").Value.ToString();
                }
            }
            return projectPath;
        }

        #endregion

        /// <summary>
        /// Prerelease and full serials pass every file. A trial serial passes while the count of
        /// files already processed is below TrialCount, e.g. a count of 10 admits files 1 to 10 and
        /// rejects the 11th. With no security manager the limit is 10, and any other serial type
        /// fails.
        /// </summary>
        private bool IsAuthorized()
        {
            if (Connect.Prerelease)
            {
                return true;
            }
            if (Connect.AppSecurityManager != null)
            {
                if (Connect.AppSecurityManager.SerialType == SerialNumber.SerialType.Trial)
                {
                    int trialCount = Connect.AppSecurityManager.TrialCount;
                    if (totalFilesProcessed < trialCount)
                    {
                        return true;
                    }
                }
                else if (Connect.AppSecurityManager.SerialType == SerialNumber.SerialType.Full)
                {
                    return true;
                }
            }
            else
            {
                int minTrialCount = 10;
                if (totalFilesProcessed < minTrialCount)
                {
                    return true;
                }
            }
            return false;
        }
        // This method will read in a C# file and format the contents for proper indenting

        #region C# Formatting Methods

        private string FormatFile(EnvDTE.ProjectItem fileProjectitem)
        {

            #region Process Document

            // Format Document acts on the active document, so the file is opened in code view and
            // activated first, then closed with its changes saved. On any exception the message is
            // appended to "unable to format file..." and counted as an error.
            EnvDTE.Window window;
            string processResult = "unable to format file...";
            try
            {
                window = fileProjectitem.Open(Constants.vsViewKindCode);
                window.Activate();
                applicationObject.ExecuteCommand("Edit.FormatDocument", "");
                window.Close(vsSaveChanges.vsSaveChangesYes);
                processResult = "formatted file...";

            }
            catch (Exception e)
            {
                totalErrors++;
                processResult += e.Message;
            }

            #endregion

            return processResult;

        }

        #endregion

        #region Misc utility functions

        /// <summary>
        /// With no subscribers the update is dropped.
        /// </summary>
        private void FireStatusChangeEvent(int percentageComplete, string statusDetail)
        {
            if (OnProcessStatusChange != null)
            {
                OnProcessStatusChange(this, new ProcessStatusEventArgs(percentageComplete, statusDetail));
            }
        }

        /// <summary>
        /// Float share of a project's block per file, e.g. 26 / 4 = 6.5; with no files the whole
        /// block is returned, though the file loop then never runs.
        /// </summary>
        private float GetFileStatusBarBlock(int count)
        {
            if (count > 0)
            {
                return (float)statusBarBlock / count;
            }
            else
            {
                return statusBarBlock;
            }
        }

        /// <summary>
        /// Integer division drops the remainder, e.g. 3 projects give 26 each, so the last one
        /// reports 88 rather than 90.
        /// </summary>
        private int GetStatusBarBlock(int count)
        {
            if (count > 0)
            {
                return 80 / count;
            }
            else
            {
                return 80;
            }
        }

        /// <summary>
        /// Collects every ".cs" item, compared case-insensitively, depth first into codeFileArray,
        /// recursing into folders and into the child items of file items. DTE collections are
        /// 1-based, hence the index range; an item whose properties throw is skipped.
        /// </summary>
        private void FindAllFiles(ProjectItems projectItems, ArrayList codeFileArray)
        {

            for (int itemIndex = 1; itemIndex <= projectItems.Count; itemIndex++)
            {
                ProjectItem projectItem = projectItems.Item(itemIndex);
                try
                {
                    if (IsFolder(projectItem.Kind))
                    {
                        if (projectItem.ProjectItems != null && projectItem.ProjectItems.Count > 0)
                        {
                            FindAllFiles(projectItem.ProjectItems, codeFileArray);
                        }
                    }
                    else
                    {
                        string fileName = projectItem.Properties.Item("FullPath").Value.ToString();
                        string extension = projectItem.Properties.Item("Extension").Value.ToString();
                        if (extension.ToLower() == ".cs")
                        {
                            FormatFileObject fileObject = new FormatFileObject(fileName, projectItem);
                            codeFileArray.Add(fileObject);
                        }
                        if (projectItem.ProjectItems != null && projectItem.ProjectItems.Count > 0)
                        {
                            FindAllFiles(projectItem.ProjectItems, codeFileArray);
                        }
                    }
                }
                catch
                {
                    // item has no sub-items
                }
            }
        }

        #endregion

        /// <summary>
        /// A project can be formatted when it is a C# project file or a web site project.
        /// </summary>
        internal static bool IsFormattableProject(EnvDTE.Project project)
        {
            return IsCSharpProject(project) || IsVSWebSite(project);
        }

        /// <summary>
        /// Matches when the first occurrence of ".csproj" sits at the very end of the file name,
        /// e.g. "App.csproj" matches; an exception while reading the name gives false.
        /// </summary>
        private static bool IsCSharpProject(EnvDTE.Project project)
        {
            if (project != null)
            {
                string[] projectExtensions = new string[]{".csproj"};

                try
                {
                    string projectName = project.FileName;
                    foreach (string ext in projectExtensions)
                    {
                        int extensionLocation = projectName.IndexOf(ext);
                        if (extensionLocation > 0 && extensionLocation == projectName.Length - ext.Length)
                        {
                            return true;
                        }
                    }
                }
                catch(Exception)
                {
                    return false;
                }
            }

            return false;
        }

        private static bool IsVSWebSite(EnvDTE.Project project)
        {
            if (project != null && project.Object != null && project.Object is VsWebSite.VSWebSite)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Physical and virtual folders are only traversed, never formatted.
        /// </summary>
        private bool IsFolder(string vsProjectItemKind)
        {
            return (vsProjectItemKind == Constants.vsProjectItemKindPhysicalFolder ||
                vsProjectItemKind == Constants.vsProjectItemKindVirtualFolder);
        }

        internal event ProcessStatusChangeHandler OnProcessStatusChange;

        /// <summary>
        /// Both are reset during a project run; the starting values of 100 make a single-file run
        /// log its file line at 100 percent.
        /// </summary>
        private int statusBarBlock = 100;
        private int statusBarFileBlock = 100;
        // tracking variables
        private int totalFilesProcessed = 0;
        private int totalErrors = 0;

        /// <summary>
        /// OpenWindow entries in the order their windows were closed; RestoreAllWindows walks them
        /// backwards.
        /// </summary>
        ArrayList openedWindows = new ArrayList();
        DTE2 applicationObject;
        /// <summary>
        /// Stays true until the file limit is hit and is not reset afterwards.
        /// </summary>
        bool authorized = true;
        bool isDesign = false;
    }

    /// <summary>
    /// Static configuration shared by the dialogs and Formatter; the private constructor blocks
    /// instances, so all access goes through the static members.
    /// </summary>
    public class Settings
    {

        private Settings()
        {
        }

        /// <summary>
        /// Holds EnvDTE.Project objects; ProcessProject casts each entry it reads.
        /// </summary>
        public static ArrayList ProjectArray
        {
            get
            {
                return projectArray;
            }
            set
            {
                projectArray = value;
            }
        }

        /// <summary>
        /// Full path of the file that was current when formatting started, compared with each
        /// closed window's FullPath.
        /// </summary>
        public static string CurrentFileName
        {
            get
            {
                return currentFileName;
            }
            set
            {
                currentFileName = value;
            }
        }

        /// <summary>
        /// Boxed int indices into ProjectArray, one per project to process, in processing order.
        /// </summary>
        public static ArrayList SelectedProjectArrayIndices
        {
            get
            {
                return selectedProjectArrayIndices;
            }
            set
            {
                selectedProjectArrayIndices = value;
            }
        }

        public static string HeaderTemplate
        {
            get
            {
                return headerTemplate;
            }
            set
            {
                headerTemplate = value;
            }
        }

        public static string HeaderRegExpression
        {
            get
            {
                return headerRegExpression;
            }
            set
            {
                headerRegExpression = value;
            }
        }

        public static bool InsertHeaderFlag
        {
            get
            {
                return insertHeaderFlag;
            }
            set
            {
                insertHeaderFlag = value;
            }
        }

        public static bool RegExpressionFlag
        {
            get
            {
                return regExpressionFlag;
            }
            set
            {
                regExpressionFlag = value;
            }
        }

        static ArrayList projectArray = new ArrayList();
        static string currentFileName = "";
        static ArrayList selectedProjectArrayIndices = new ArrayList();

        static string headerTemplate = "";
        static string headerRegExpression = "";
        static bool insertHeaderFlag = false;
        static bool regExpressionFlag = false;

        /// <summary>
        /// Checks the pattern only when both the header and pattern flags are set; otherwise it
        /// returns true. A null or whitespace pattern fails, as does any pattern the Regex
        /// constructor rejects.
        /// </summary>
        internal static bool ValidateHeaderRegExpression()
        {
            bool retVal = true;

            if (insertHeaderFlag && regExpressionFlag)
            {
                if (headerRegExpression == null || headerRegExpression.Trim() == "")
                {
                    retVal = false;
                }
                else
                {
                    try
                    {
                        new Regex(headerRegExpression, RegexOptions.Compiled | RegexOptions.Multiline);
                    }
                    catch
                    {
                        retVal = false;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Each element overrides its field only when present, so a missing element keeps the
        /// current value; a flag becomes true only for the exact text "True".
        /// </summary>
        internal static void ReadSettings()
        {
            XmlDocument settingsDocument = GetSettingsFile();
            if (settingsDocument != null)
            {
                if (settingsDocument.SelectSingleNode("FastFormatter/Header") != null)
                {
                    headerTemplate = settingsDocument.SelectSingleNode("FastFormatter/Header").InnerText;
                }
                if (settingsDocument.SelectSingleNode("FastFormatter/InsertHeader") != null)
                {
                    insertHeaderFlag = (settingsDocument.SelectSingleNode("FastFormatter/InsertHeader").InnerText.Equals("True"));
                }
                if (settingsDocument.SelectSingleNode("FastFormatter/RegularExpression") != null)
                {
                    headerRegExpression = settingsDocument.SelectSingleNode("FastFormatter/RegularExpression").InnerText;
                }
                if (settingsDocument.SelectSingleNode("FastFormatter/UseRegularExpression") != null)
                {
                    regExpressionFlag = (settingsDocument.SelectSingleNode("FastFormatter/UseRegularExpression").InnerText.Equals("True"));
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing or cannot be loaded; the folder is created even
        /// when only reading.
        /// </summary>
        private static XmlDocument GetSettingsFile()
        {
            XmlDocument document = null;
            string fileName = "FFSettings.xml";
            string filePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData) + "\\FF\\";
            // if the directory doesn't exist, then create it
            if (!System.IO.Directory.Exists(filePath))
            {
                System.IO.Directory.CreateDirectory(filePath);
            }
            string fullSettingsFileName = filePath + fileName;

            if (System.IO.File.Exists(fullSettingsFileName))
            {
                try
                {
                    using (StreamReader stream = new StreamReader(fullSettingsFileName))
                    {
                        document = new XmlDocument();
                        // With no resolver, external DTDs and entities named in the file are not
                        // fetched while loading.
                        document.XmlResolver = null;
                        document.Load(stream);
                        stream.Close();
                    }
                }
                catch (Exception)
                {
                }
            }
            return document;
        }
    }
}

namespace FastFormatter.Dialogs
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Dialog whose input controls are public so a caller can read the entered values after it
	/// closes; OK and Cancel close it through their DialogResult.
	/// </summary>
	public class BuildSerialNumber : System.Windows.Forms.Form
	{
		public System.Windows.Forms.TextBox txtTrialCount;
		public System.Windows.Forms.TextBox txtTotalSerialNumbers;
		public System.Windows.Forms.TextBox txtStartingUserId;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label3;
		public System.Windows.Forms.CheckBox chkWriteToTempFile;
		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.RadioButton radioTrial;
		public System.Windows.Forms.RadioButton radioFull;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.TextBox txtUseCounter;
        private Button btnDeleteRegEntry;
        private Container components = null;

		public BuildSerialNumber()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Both two-digit fields accept at most 99. The delete button also carries DialogResult.OK,
		/// so clicking it runs its handler and then closes the dialog as OK.
		/// </summary>
		private void InitializeComponent()
		{
            this.txtTrialCount = new System.Windows.Forms.TextBox();
            this.txtTotalSerialNumbers = new System.Windows.Forms.TextBox();
            this.txtStartingUserId = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.chkWriteToTempFile = new System.Windows.Forms.CheckBox();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.radioTrial = new System.Windows.Forms.RadioButton();
            this.radioFull = new System.Windows.Forms.RadioButton();
            this.txtUseCounter = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnDeleteRegEntry = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // txtTrialCount
            // 
            this.txtTrialCount.Location = new System.Drawing.Point(147, 136);
            this.txtTrialCount.MaxLength = 2;
            this.txtTrialCount.Name = "txtTrialCount";
            this.txtTrialCount.Size = new System.Drawing.Size(64, 20);
            this.txtTrialCount.TabIndex = 40;
            this.txtTrialCount.Text = "10";
            // 
            // txtTotalSerialNumbers
            // 
            this.txtTotalSerialNumbers.Location = new System.Drawing.Point(147, 80);
            this.txtTotalSerialNumbers.Name = "txtTotalSerialNumbers";
            this.txtTotalSerialNumbers.Size = new System.Drawing.Size(64, 20);
            this.txtTotalSerialNumbers.TabIndex = 38;
            this.txtTotalSerialNumbers.Text = "20";
            // 
            // txtStartingUserId
            // 
            this.txtStartingUserId.Location = new System.Drawing.Point(147, 29);
            this.txtStartingUserId.Name = "txtStartingUserId";
            this.txtStartingUserId.Size = new System.Drawing.Size(72, 20);
            this.txtStartingUserId.TabIndex = 36;
            this.txtStartingUserId.Text = "1001";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(28, 83);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(128, 23);
            this.label4.TabIndex = 37;
            this.label4.Text = "Total Serial Numbers:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(28, 30);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(88, 23);
            this.label3.TabIndex = 35;
            this.label3.Text = "Starting User Id:";
            // 
            // chkWriteToTempFile
            // 
            this.chkWriteToTempFile.Location = new System.Drawing.Point(12, 56);
            this.chkWriteToTempFile.Name = "chkWriteToTempFile";
            this.chkWriteToTempFile.Size = new System.Drawing.Size(152, 24);
            this.chkWriteToTempFile.TabIndex = 34;
            this.chkWriteToTempFile.Text = "Write to temporary file";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(147, 232);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 33;
            this.btnCancel.Text = "Cancel";
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOk.Location = new System.Drawing.Point(52, 232);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new System.Drawing.Size(75, 23);
            this.btnOk.TabIndex = 32;
            this.btnOk.Text = "OK";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(28, 136);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(80, 23);
            this.label2.TabIndex = 31;
            this.label2.Text = "Trial Count:";
            // 
            // radioTrial
            // 
            this.radioTrial.Location = new System.Drawing.Point(12, 109);
            this.radioTrial.Name = "radioTrial";
            this.radioTrial.Size = new System.Drawing.Size(104, 24);
            this.radioTrial.TabIndex = 30;
            this.radioTrial.Text = "Trial version:";
            // 
            // radioFull
            // 
            this.radioFull.Checked = true;
            this.radioFull.Location = new System.Drawing.Point(12, 3);
            this.radioFull.Name = "radioFull";
            this.radioFull.Size = new System.Drawing.Size(104, 24);
            this.radioFull.TabIndex = 29;
            this.radioFull.TabStop = true;
            this.radioFull.Text = "Full version";
            // 
            // txtUseCounter
            // 
            this.txtUseCounter.Location = new System.Drawing.Point(147, 164);
            this.txtUseCounter.MaxLength = 2;
            this.txtUseCounter.Name = "txtUseCounter";
            this.txtUseCounter.Size = new System.Drawing.Size(64, 20);
            this.txtUseCounter.TabIndex = 42;
            this.txtUseCounter.Text = "1";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(28, 164);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(80, 23);
            this.label1.TabIndex = 41;
            this.label1.Text = "Use Counter:";
            // 
            // btnDeleteRegEntry
            // 
            this.btnDeleteRegEntry.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnDeleteRegEntry.Location = new System.Drawing.Point(12, 203);
            this.btnDeleteRegEntry.Name = "btnDeleteRegEntry";
            this.btnDeleteRegEntry.Size = new System.Drawing.Size(86, 23);
            this.btnDeleteRegEntry.TabIndex = 43;
            this.btnDeleteRegEntry.Text = "DeleteRegistry";
            this.btnDeleteRegEntry.Click += new System.EventHandler(this.btnDeleteRegEntry_Click);
            // 
            // BuildSerialNumber
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(239, 267);
            this.ControlBox = false;
            this.Controls.Add(this.btnDeleteRegEntry);
            this.Controls.Add(this.txtUseCounter);
            this.Controls.Add(this.txtTrialCount);
            this.Controls.Add(this.txtTotalSerialNumbers);
            this.Controls.Add(this.txtStartingUserId);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.chkWriteToTempFile);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.radioTrial);
            this.Controls.Add(this.radioFull);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "BuildSerialNumber";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BuildSerialNumber";
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion

        /// <summary>
        /// Clears the full-version entries only when a security manager exists; otherwise the click
        /// does nothing.
        /// </summary>
        private void btnDeleteRegEntry_Click(object sender, EventArgs e)
        {
            if (Connect.AppSecurityManager != null)
            {
                Connect.AppSecurityManager.DeleteFullVersionEntries();
            }
        }
	}
}
