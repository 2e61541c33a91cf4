using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WpfPdfReader.Tests
{
    /// <summary>
    /// Points the app-data folder at a fresh temporary folder, so nothing of the user's is read or
    /// deleted.
    /// </summary>
    public abstract class AppDataTest : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        /// <summary>
        /// The folder the program keeps its data in; the code names it with a backslash.
        /// </summary>
        protected readonly string AppDataFolder;

        protected AppDataTest()
        {
            string config = Path.Combine(Root, "config");
            Directory.CreateDirectory(config);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
            AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\WpfPdfReader";

            // XmlDocument.Load reads a path through a file uri, which turns the code's backslashes
            // into folders on Mono; the link leads it to the file that the rest of the IO writes.
            Directory.CreateDirectory(Path.Combine(config, "WpfPdfReader"));
            symlink(AppDataFolder + "\\RecentItem.xml", Path.Combine(config, "WpfPdfReader", "RecentItem.xml"));
        }

        [DllImport("libc")]
        private static extern int symlink(string target, string linkPath);

        public void Dispose()
        {
            Directory.Delete(Root, true);
        }
    }
}
