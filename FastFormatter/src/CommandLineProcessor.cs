/*
 * Runs one unattended formatting pass, driven by an XML configuration file named on the command
 * line. Process loads that file from the current directory, opens the solution it names, fills the
 * static Settings, and then hands the automation object to a Formatter. The steps must run in this
 * order, because project indices are taken from the solution opened just before. Whatever happens,
 * Cleanup then saves all files and exits the IDE. Failures are logged to a text file in the
 * current directory and rethrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Collections;
using EnvDTE;
using EnvDTE80;
using System.Text;

namespace FastFormatter
{
    public class CommandLineProcessor
    {
        #region Fields
        /// <summary>
        /// Automation root of the running IDE, used to open the solution, enumerate its projects
        /// and run the save and exit commands.
        /// </summary>
        private DTE2 applicationObject = null;
        private string configFileName = null;
        #endregion

        #region Constructor
        /// <summary>
        /// The argument string is used verbatim as the config file name. Settings.ProjectArray is
        /// static, so it is cleared here; otherwise projects from an earlier run would stay ahead
        /// of those AddProjects appends.
        /// </summary>
        public CommandLineProcessor(DTE2 applicationObject, string commandArguments)
        {
            this.applicationObject = applicationObject;
            this.configFileName = commandArguments;
            // Clean out any previous settings
            Settings.ProjectArray.Clear();
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// An exception from loading, opening or configuring skips formatting, but the finally
        /// block still saves and closes the IDE before the exception propagates.
        /// </summary>
        public void Process()
        {
            try
            {
                // Load the Configuration file
                XmlDocument doc = GetConfigFile();

                // Open the solution
                OpenSolution(doc);

                // Configure other settings
                ConfigureSettings(doc);

                // Start the formatting
                Formatter formatter = new Formatter(applicationObject);
                formatter.StartFormatting();
            }
            finally
            {
                // Save all files and close the solution
                Cleanup();
            }
        }
        #endregion

        #region Static Method
        /// <summary>
        /// Appends the message as UTF-16 bytes to FastFormatterErrorLog.txt in the current
        /// directory, creating the file if needed. No line break is added, so successive messages
        /// sit end to end.
        /// </summary>
        internal static void WriteErrorMessage(string errorMessage)
        {
            string errorLogPath = System.Environment.CurrentDirectory + "\\" + "FastFormatterErrorLog.txt";
            FileStream fileStream = new FileStream(errorLogPath, FileMode.Append, FileAccess.Write);
            UnicodeEncoding unicodeEncoding = new UnicodeEncoding();
            byte[] info = unicodeEncoding.GetBytes(errorMessage);
            fileStream.Write(info, 0, info.Length);
            fileStream.Close();
            fileStream.Dispose();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// The empty catch means a failure here never replaces an exception already thrown by
        /// Process. If File.SaveAll throws, File.Exit is not attempted.
        /// </summary>
        private void Cleanup()
        {
            try
            {
                applicationObject.ExecuteCommand("File.SaveAll", "");
                applicationObject.ExecuteCommand("File.Exit", "");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Must follow OpenSolution, since AddProjects reads the open solution. A flag is false
        /// only when its node text is exactly "false" or the node is missing, because GetNodeText
        /// returns "false" for a missing node. "False", "no" or an empty element all read as true.
        /// A missing Header or RegularExpression node likewise stores the text "false".
        /// </summary>
        private void ConfigureSettings(XmlDocument doc)
        {
            // Collect Projects
            this.AddProjects();

            // Process Format All Setting
            bool FormatAll = (GetNodeText(doc, "FFCommandLineConfig/FormatterOptions/FormatAll").Equals("false") ? false : true);
            ArrayList selectedProjectArray = new ArrayList();
            // FormatAll selects every collected project by position; with three projects the
            // indices are 0, 1 and 2.
            if (FormatAll)
            {
                // Format All projects
                ArrayList projects = Settings.ProjectArray;
                for (int i = 0; i < projects.Count; i++)
                {
                    selectedProjectArray.Add(i);
                }
                Settings.SelectedProjectArrayIndices = selectedProjectArray;
            }
            else
            {

                // Get selected Projects from Config file
                selectedProjectArray = GetProjectsFromConfigFile(doc);

                // Convert project names to indices and set
                Settings.SelectedProjectArrayIndices = GetSelectedProjectIndices(selectedProjectArray);
            }

            // Process Header setting
            Settings.HeaderTemplate = GetNodeText(doc, "FFCommandLineConfig/FormatterOptions/Header");

            // Process Search String setting
            Settings.HeaderRegExpression = GetNodeText(doc, "FFCommandLineConfig/FormatterOptions/RegularExpression");

            // Process Flags
            Settings.InsertHeaderFlag = (GetNodeText(doc, "FFCommandLineConfig/FormatterOptions/InsertHeader").Equals("false") ? false : true);
            Settings.RegExpressionFlag = (GetNodeText(doc, "FFCommandLineConfig/FormatterOptions/UseRegularExpression").Equals("false") ? false : true);
        }

        /// <summary>
        /// Collects the Name text of each Project element under Projects, in document order.
        /// Elements without a Name child are skipped, and duplicate names are kept.
        /// </summary>
        private ArrayList GetProjectsFromConfigFile(XmlDocument doc)
        {
            ArrayList selectedProjectArray = new ArrayList();
            XmlNodeList projectNodes = (doc.SelectSingleNode("FFCommandLineConfig/FormatterOptions/Projects")).SelectNodes("Project");
            if (projectNodes != null && projectNodes.Count > 0)
            {
                foreach (XmlNode projectNode in projectNodes)
                {
                    if (projectNode.SelectSingleNode("Name") != null)
                    {
                        selectedProjectArray.Add(projectNode.SelectSingleNode("Name").InnerText);
                    }
                }
            }

            return selectedProjectArray;
        }

        /// <summary>
        /// Keeps the index of each project in Settings.ProjectArray whose Name is listed. For
        /// example, projects A, B, C with names [C, A] give [0, 2], in project order rather than
        /// file order.
        /// </summary>
        private ArrayList GetSelectedProjectIndices(ArrayList selectedProjectArray)
        {
            ArrayList indicesArray = new ArrayList();
            ArrayList projects = Settings.ProjectArray;
            for (int i = 0; i < projects.Count; i++)
            {
                string name = ((Project)projects[i]).Name;
                if (ProjectSelected(name, selectedProjectArray))
                    indicesArray.Add(i);
            }

            return indicesArray;
        }

        /// <summary>
        /// Matches case-sensitively and removes the matched name, so each listed name selects at
        /// most one project; of two projects with the same name, only the first is chosen unless
        /// the name is listed twice. The return follows the removal at once, so enumeration never
        /// resumes over the changed list.
        /// </summary>
        private bool ProjectSelected(string projectName, ArrayList selectedProjectArray)
        {
            foreach (object obj in selectedProjectArray)
            {
                if (projectName.Equals(obj))
                {
                    selectedProjectArray.Remove(obj);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Throws an Exception with message "FastFormatterException" after logging a specific
        /// message if the name is null or empty, the file is absent or loading fails. On a load
        /// failure the original error is kept as the inner exception.
        /// </summary>
        private XmlDocument GetConfigFile()
        {
            if (configFileName == null)
            {
                WriteErrorMessage("There was no configuration file passed on the command line.");
                throw new Exception("FastFormatterException");
            }

            if (configFileName.Length == 0)
            {
                WriteErrorMessage("The configuration file name passed on the command line is empty.");
                throw new Exception("FastFormatterException");
            }

            XmlDocument doc = null;
            if (configFileName != null && configFileName.Length > 0)
            {
                string currentDirectory = System.Environment.CurrentDirectory;
                string configFilePath = currentDirectory + "\\" + configFileName;
                if (File.Exists(configFilePath))
                {
                    try
                    {
                        using (StreamReader reader = new StreamReader(configFilePath))
                        {
                            doc = new XmlDocument();
                            // With no resolver, external references such as a DTD are not fetched
                            // during Load.
                            doc.XmlResolver = null;
                            doc.Load(reader);
                            reader.Close();
                        }
                    }
                    catch (Exception e)
                    {
                        WriteErrorMessage(String.Format("The configuration file ({0}) was found but could not be read. Is it a valid XML file?", configFilePath));
                        throw new Exception("FastFormatterException", e);
                    }
                }
                else
                {
                    WriteErrorMessage(String.Format("The configuration file ({0}) could not be found.", configFilePath));
                    throw new Exception("FastFormatterException");
                }
            }

            return doc;
        }

        /// <summary>
        /// If the SolutionFile node is missing, the path becomes "false", and that name goes
        /// through the same existence check and error path as any other.
        /// </summary>
        private void OpenSolution(XmlDocument doc)
        {
            // Trim removes spaces or line breaks around the path inside the element.
            string solutionFile = GetNodeText(doc, "FFCommandLineConfig/SolutionFile").Trim();
            if (File.Exists(solutionFile))
            {
                try
                {
                    applicationObject.Solution.Open(solutionFile);
                }
                catch (Exception e)
                {
                    WriteErrorMessage(String.Format("The solution file ({0}) could be found, but not opened.", solutionFile));
                    throw new Exception("FastFormatterException", e);
                }
            }
            else
            {
                WriteErrorMessage(String.Format("The solution file ({0}) was not found.", solutionFile));
                throw new Exception("FastFormatterException");
            }
        }

        /// <summary>
        /// Returns null only when doc or xPath is null.
        /// </summary>
        private string GetNodeText(XmlDocument doc, string xPath)
        {
            string nodeText = null;
            if (doc != null && xPath != null)
            {
                XmlNode node = doc.SelectSingleNode(xPath);
                if (node == null)
                {
                    nodeText = "false";
                }
                else
                {
                    nodeText = node.InnerText;
                }
            }
            return nodeText;
        }

        /// <summary>
        /// Appends formattable top-level projects to Settings.ProjectArray and searches the items
        /// of any other project for nested ones. The order of additions fixes the indices used for
        /// selection.
        /// </summary>
        internal void AddProjects()
        {
            Projects projects = applicationObject.Solution.Projects;
            foreach (Project project in projects)
            {
                if (Formatter.IsFormattableProject(project))
                {
                    Settings.ProjectArray.Add(project);
                }
                else
                {
                    // Check for subprojects                
                    if (project.ProjectItems != null)
                    {
                        AddSubProjects(project.ProjectItems);
                    }
                }
            }
        }

        /// <summary>
        /// Each item with a SubProject is either added or, if not formattable, searched
        /// recursively, so nesting of any depth is flattened into one list. Items without a
        /// SubProject are ignored.
        /// </summary>
        private void AddSubProjects(ProjectItems projectItems)
        {
            foreach (ProjectItem projectItem in projectItems)
            {
                Project subProject = projectItem.SubProject;
                if (subProject != null)
                {
                    if (Formatter.IsFormattableProject(subProject))
                    {
                        Settings.ProjectArray.Add(subProject);
                    }
                    else
                    {
                        if (subProject.ProjectItems != null)
                        {
                            AddSubProjects(subProject.ProjectItems);
                        }
                    }
                }
            }

        }
        #endregion
    }
}
