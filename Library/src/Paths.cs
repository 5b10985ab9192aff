/*
 * Builds the application's folder paths: a per-user folder under the roaming application data
 * folder, and Plugins, Translation and Temp folders beside the assembly. Each directory getter
 * creates its folder when missing and writes the path to the console on every read.
 * EngineSettingsFile and ApplicationDirectory only compute a path.
 */
#region Using Directives

using System;
using System.Reflection;
using System.IO;

#endregion

namespace Library
{
    public class Paths
    {
        #region Public

        public static string WorkingDirectory
        {
            get
            {
                string path =  Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),  "TimeCollect");
                // Creating the folder on first use lets callers write into it straight away.
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                Console.WriteLine("[Working Directory] " + path);

                return path;
            }
        }

        public static string PluginDirectory
        {
            get
            {
                string path = Path.Combine(Paths.ApplicationDirectory, "Plugins");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                Console.WriteLine("[Plugin Directory] " + path);

                return path;
            }
        }

        public static string TranslationDirectory
        {
            get
            {
                string path = Path.Combine(Paths.ApplicationDirectory, "Translation");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                Console.WriteLine("[Translation Directory] " + path);

                return path;
            }
        }

        public static string TempDirectory
        {
            get
            {
                string path = Path.Combine(Paths.ApplicationDirectory, "Temp");
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);

                Console.WriteLine("[Temp Directory] " + path);

                return path;
            }
        }

        public static string EngineSettingsFile
        {
            get
            {
                // The settings file sits beside the assembly; unlike the folders, it is neither
                // checked nor created.
                return Path.Combine(ApplicationDirectory, "Settings.xml");
            }
        }

        public static string ApplicationDirectory
        {
            get
            {
                // Uses the location of the assembly that holds this code, which is this library's
                // file and not necessarily the program's executable.
                return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            }
        }

        #endregion
    }
}
