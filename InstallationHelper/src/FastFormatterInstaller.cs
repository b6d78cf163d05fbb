/*
 * Registers an add-in during a Windows Installer run. On install it replaces the placeholder in
 * the FastFormatter.AddIn file beside this assembly with the full path of FastFormatter.dll. It
 * then copies that file into the shared Addins folder under either the all-users or the current
 * user's profile, and records the copy's path in the saved state. On uninstall it reads that path
 * back and deletes the file.
 */
using System;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;
using System.Text;

namespace InstallationHelper
{
    [RunInstaller(true)]
    public class FastFormatterInstaller : Installer
    {
        private const string AddinName = "FastFormatter";
        /// <summary>
        /// Key under which the copied file's path is kept in the install state so Uninstall can
        /// find it.
        /// </summary>
        private const string AddinXmlFileLocation = "AddinXmlFileLocation";

        private IContainer components;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
        }

        public FastFormatterInstaller()
        {
            InitializeComponent();
        }

        public override void Install(System.Collections.IDictionary stateSaver)
        {
            base.Install(stateSaver);

            // The placeholder must be replaced before copying, because only the copy is placed in
            // the Addins folder.
            string xmlFullPath = UpdateLocationInAddinXmlFile();
            string addinXmlFolder = GetVSDirectoryForAddinXmlFile(IsInstallForEverybody());
            string addinXmlNewLocation = CopyFile(xmlFullPath, addinXmlFolder);

            // Without this entry Uninstall reads null, File.Exists(null) is false, and nothing is
            // deleted.
            stateSaver.Add(AddinXmlFileLocation, addinXmlNewLocation);
        }

        public override void Uninstall(System.Collections.IDictionary savedState)
        {
            base.Uninstall(savedState);
            string xmlFileName = savedState[AddinXmlFileLocation] as string;

            DeleteFile(xmlFileName);
        }

        private static string CopyFile(string sourceFullPath, string destinationFolder)
        {
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            // An existing file of the same name is removed first because File.Copy without
            // overwrite throws if the destination exists.
            string destinationFileName = destinationFolder + @"\" + Path.GetFileName(sourceFullPath);
            DeleteFile(destinationFileName);

            File.Copy(sourceFullPath, destinationFileName);
            return destinationFileName;
        }

        private static void DeleteFile(string fileFullPath)
        {
            if (File.Exists(fileFullPath))
            {
                File.Delete(fileFullPath);
            }
        }

        private bool IsInstallForEverybody()
        {
            // Any non-empty AllUsers value, even "0", selects all users; absent or empty means the
            // current user only.
            string isForAll = Context.Parameters["AllUsers"];
            if (isForAll != null && isForAll != "")
            {
                return true;
            }

            return false;
        }

        private static string GetVSDirectoryForAddinXmlFile(bool installForEverybody)
        {
            string vsDirectory = null;
            if (installForEverybody)
            {
                vsDirectory = Environment.GetEnvironmentVariable("ALLUSERSPROFILE");
                // For all users this gives %ALLUSERSPROFILE%\Application
                // Data\Microsoft\MSEnvShared\Addins; per user it gives
                // %APPDATA%\Microsoft\MSEnvShared\Addins.
                vsDirectory += "\\Application Data";
            }
            else
            {
                vsDirectory = Environment.GetEnvironmentVariable("APPDATA");
            }

            vsDirectory += @"\Microsoft\MSEnvShared\Addins";
            return vsDirectory;
        }

        /// <summary>
        /// Changes the content of the xml file, sets the correct path for the dll
        /// </summary>
        private string UpdateLocationInAddinXmlFile()
        {
            string workingDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string xmlFullPath = string.Format(@"{0}\{1}.AddIn", workingDir, AddinName);
            string dllFullPath = string.Format(@"{0}\{1}.dll", workingDir, AddinName);

            // The source file is rewritten in place as UTF-16, so after one run no placeholder is
            // left and a repeat run changes nothing.
            string content = File.ReadAllText(xmlFullPath, Encoding.Unicode);
            content = content.Replace("[AddinLocation]", dllFullPath);
            File.WriteAllText(xmlFullPath, content, Encoding.Unicode);

            return xmlFullPath;
        }
    }
}
