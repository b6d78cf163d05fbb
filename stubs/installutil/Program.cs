// Stand-in for installutil.exe. Mono's installutil (Debian's mono-devel) gives an installer no
// Context, calls Install for /u as well, and keeps no saved state from install to uninstall, so it
// cannot run InstallationHelper. This one does those three things with the framework's own
// System.Configuration.Install classes.
namespace InstallUtil
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization.Formatters.Binary;

    public static class Program
    {
        /// <summary>
        /// installutil [/u] [/Name=Value ...] Assembly.dll
        /// Installs (or with /u uninstalls) each [RunInstaller(true)] installer of the assembly.
        /// The state Install saves is kept in Assembly.InstallState for Uninstall.
        /// </summary>
        public static int Main(string[] args)
        {
            bool uninstall = false;
            string assemblyPath = null;
            List<string> parameters = new List<string>();
            foreach (string arg in args)
            {
                if ((arg.StartsWith("/") || arg.StartsWith("-")) && !File.Exists(arg))
                {
                    string parameter = arg.Substring(1);
                    if (parameter.Equals("u", StringComparison.OrdinalIgnoreCase) || parameter.Equals("uninstall", StringComparison.OrdinalIgnoreCase))
                    {
                        uninstall = true;
                    }
                    else
                    {
                        parameters.Add(parameter);
                    }
                }
                else
                {
                    assemblyPath = Path.GetFullPath(arg);
                }
            }
            if (assemblyPath == null)
            {
                Console.Error.WriteLine("Usage: installutil [/u] [/Name=Value ...] Assembly.dll");
                return 1;
            }

            Assembly assembly = Assembly.LoadFrom(assemblyPath);
            string statePath = Path.ChangeExtension(assemblyPath, ".InstallState");
            BinaryFormatter formatter = new BinaryFormatter();
            Hashtable states = new Hashtable();
            if (uninstall && File.Exists(statePath))
            {
                using (FileStream stream = File.OpenRead(statePath))
                {
                    states = (Hashtable)formatter.Deserialize(stream);
                }
            }

            // The context holds only the /Name=Value arguments and has no log file.
            // installutil.exe also adds entries such as assemblypath and writes an install log.
            InstallContext context = new InstallContext(null, parameters.ToArray());
            try
            {
                foreach (Type type in assembly.GetTypes())
                {
                    RunInstallerAttribute runInstaller = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                    if (!type.IsSubclassOf(typeof(Installer)) || runInstaller == null || !runInstaller.RunInstaller)
                    {
                        continue;
                    }
                    Installer installer = (Installer)Activator.CreateInstance(type);
                    installer.Context = context;
                    IDictionary state = (states[type.FullName] as IDictionary) ?? new Hashtable();
                    if (uninstall)
                    {
                        installer.Uninstall(state);
                    }
                    else
                    {
                        installer.Install(state);
                        installer.Commit(state);
                        states[type.FullName] = state;
                    }
                    Console.WriteLine("{0}: {1} done.", type.FullName, uninstall ? "uninstall" : "install");
                }
            }
            catch (Exception exception)
            {
                // A failing installer ends the run here with exit code 1. installutil.exe would
                // instead roll back the installers it had already installed.
                Console.Error.WriteLine(exception.Message);
                return 1;
            }

            if (uninstall)
            {
                File.Delete(statePath);
            }
            else
            {
                using (FileStream stream = File.Create(statePath))
                {
                    formatter.Serialize(stream, states);
                }
            }
            return 0;
        }
    }
}
