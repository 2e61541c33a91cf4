/*
 * Runs WpfPdfReaderInstaller against the registry. Install must add a right-click command for
 * files of any type that starts the program on the clicked file, and it must remove the data
 * folder. Uninstall must remove that entry again. Install with no target folder must throw.
 */
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace WpfPdfReader.Tests
{
    public class WpfPdfReaderInstallerTests : AppDataTest
    {
        /// <summary>
        /// Under HKEY_CLASSES_ROOT, the * key holds shell entries shown for files of every type.
        /// </summary>
        private const string MenuKey = "*\\shell\\Wpf PdfReader";

        [Fact]
        public void InstallAddsTheRightClickEntryAndUninstallRemovesIt()
        {
            string dir = Path.Combine(Root, "my app");
            // installutil hands on /targetdir=DIR; Mono's InstallContext keeps the slash in the name.
            Directory.CreateDirectory(AppDataFolder);
            var installer = new WpfPdfReaderInstaller { Context = new InstallContext(null, new[] { "targetdir=" + dir }) };

            installer.Install(new Hashtable());
            using (RegistryKey command = Registry.ClassesRoot.OpenSubKey(MenuKey + "\\command"))
                Assert.Equal("\"" + Path.Combine(dir, "WpfPdfReader.exe") + "\" \"%1\"", command.GetValue(""));
            // The data folder was created just before install, so this shows that install deletes
            // it.
            Assert.False(Directory.Exists(AppDataFolder));

            installer.Uninstall(new Hashtable());
            Assert.Null(Registry.ClassesRoot.OpenSubKey(MenuKey));
        }

        [Fact]
        public void InstallWithoutATargetDirThrows()
        {
            var installer = new WpfPdfReaderInstaller { Context = new InstallContext(null, new string[0]) };

            // Assert.Throws passes only for exactly Exception, not for a type derived from it.
            Assert.Throws<Exception>(() => installer.Install(new Hashtable()));
        }
    }
}
