/*
 * Tests the incrementer end to end by running the built program as a separate dotnet process with
 * folder names as arguments. Each test writes manifest fixtures under a temporary root, then
 * compares the rewritten files and captured console output with the expected values.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace AndroidVersionIncrementer.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own empty temporary
        /// root.
        /// </summary>
        private readonly string root = Directory.CreateTempSubdirectory().FullName;

        private string Manifest(string name, string version = null)
        {
            string path = Path.Combine(root, name, "AndroidManifest.xml");
            if (version != null)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, "<manifest a=\"4\"\n android:versionName=\"" + version + "\" />\n");
            }
            // Without a version this only reads the file, so it throws for a folder that was never
            // created.
            return File.ReadAllText(path);
        }

        private string Run(params string[] args)
        {
            ProcessStartInfo start = new ProcessStartInfo("dotnet", [AppContext.BaseDirectory + "VersionIncrementer.dll", .. args]);
            start.WorkingDirectory = Directory.CreateDirectory(root + "/run").FullName;
            start.RedirectStandardOutput = true;
            // ReadToEnd returns only once the process closes its output, so the test waits for the
            // run to finish.
            return Process.Start(start).StandardOutput.ReadToEnd();
        }

        [Fact]
        public void RaisesLastNumberOfEachFolder()
        {
            // 1.2.9 must become 1.2.10, so the last part is raised as a number, not as text.
            string a = Manifest("A", "1.2.9"), b = Manifest("B", "7");

            string output = Run("A", "B");

            Assert.Equal(a.Replace("1.2.9", "1.2.10"), Manifest("A"));
            Assert.Equal(b.Replace("\"7\"", "\"8\""), Manifest("B"));
            Assert.Contains("New version is: 1.2.10", output);
            Assert.Contains("New version is: 8", output);
        }

        [Fact]
        public void LogsFailedFolderAndGoesOn()
        {
            string word = Manifest("W", "1.beta");
            Manifest("A", "1.0");
            Manifest("B", "2.5");

            // The missing folder and the non-numeric part come before B, so B's change shows that
            // processing goes on after failures.
            string output = Run("A", "Missing", "W", "B");

            Assert.Contains("ERROR", output);
            Assert.Equal(word, Manifest("W"));
            Assert.Contains("\"2.6\"", Manifest("B"));
            Assert.Contains("Version incrementer finished", output);
        }
    }
}
