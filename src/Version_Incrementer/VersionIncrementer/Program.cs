/*
 * Increments the last dot-separated number of android:versionName in AndroidManifest.xml files.
 * Main loads log4net.xml from the executable's directory if present, then hands each argument to
 * UpdateVersion as a directory under the working directory's parent. UpdateVersion reads the
 * manifest, rewrites the first versionName with its final part plus one, and logs any exception
 * instead of stopping.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using log4net;
using log4net.Config;

namespace AndroidVersionIncrementer
{
    class Program
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof (Program));

        static void Main(string[] args)
        {
            // configure log4net
            string assemblyDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string log4NetConfigPath = Path.Combine(assemblyDirectory, "log4net.xml");
            // Without this file log4net stays unconfigured, so the log calls emit nothing.
            if (File.Exists(log4NetConfigPath))
            {
                XmlConfigurator.Configure(new FileInfo(log4NetConfigPath));
            }

            Log.Info("Version incrementer started");

            foreach (string arg in args)
            {
                Log.Info("Update version in " + arg);
                UpdateVersion(arg);
            }

            Log.Info("Version incrementer finished");
        }

        private static void UpdateVersion(string directory)
        {
            try
            {
                string path = "../" + directory + "/AndroidManifest.xml";
                string content = File.ReadAllText(path);

                // get version
                Regex regex = new Regex("android:versionName=\"(?<version>[^\"]*)\"", RegexOptions.IgnoreCase);
                Match match = regex.Match(content);
                // With no match the value is empty, so int.Parse throws and the catch logs it.
                String version = match.Groups["version"].Value;
                Log.Info("Current version is: " + version);

                // increment version
                string[] dotVersions = version.Split('.');
                // Example: "1.2.9" becomes "1.2.10"; only the last part changes, with no carry
                // into earlier parts.
                int tempLastInt = int.Parse(dotVersions[dotVersions.Length - 1]) + 1;
                dotVersions[dotVersions.Length - 1] = tempLastInt.ToString(CultureInfo.InvariantCulture);

                string newVersion = string.Empty;
                for (int i = 0; i < dotVersions.Length; i++)
                {
                    newVersion += dotVersions[i];
                    if (i < dotVersions.Length - 1)
                        newVersion += '.';
                }
                Log.Info("New version is: " + newVersion);

                // replace
                string newFile = regex.Replace(content, "android:versionName=\"" + newVersion + "\"", 1);

                File.WriteAllText(path, newFile);
            }
            catch (Exception e)
            {
                // Catching here lets the remaining directories still be processed.
                Log.Error(e);
            }
        }
    }
}
