/*
 * Setup actions run by the installer host. Install builds the program path from the targetdir
 * context parameter and registers a shell context-menu entry for every file type that opens the
 * clicked file with the program. It also deletes this user's WpfPdfReader application-data folder,
 * so no earlier recent list or images remain. Rollback removes the menu entry, and Uninstall
 * removes it and deletes the same folder; errors while deleting the folder are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using Microsoft.Win32;

namespace WpfPdfReader
{
	[RunInstaller(true)]
	public class WpfPdfReaderInstaller : System.Configuration.Install.Installer
	{
        const string AppName = "WpfPdfReader.exe";
        const string menuName = "Wpf PdfReader";
        private System.ComponentModel.IContainer components = null;

        string AppDataFolder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\WpfPdfReader";

        public WpfPdfReaderInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            string targetDir = Context.Parameters["targetdir"];                //获得安装目录

            // Without targetdir the install throws and stops.
            if (!string.IsNullOrEmpty(targetDir))
            {
                string appPath = "";
                appPath = Path.Combine(targetDir.Trim(), AppName);      //把所有路径合起来作为当前运行程序的启动文件
                RegMenuRight(menuName, appPath);                　　　　　    //在注册表中添加右键菜单项
            }
            else
                throw new Exception("no dir");

            if (Directory.Exists(AppDataFolder))
            {
                try
                {
                    Directory.Delete(AppDataFolder, true);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// HKEY_CLASSES_ROOT\*\shell applies to every file. The command's default value quotes both
        /// the program path and %1, which the shell replaces with the clicked file's path, so paths
        /// with spaces stay whole.
        /// </summary>
        private void RegMenuRight(string menuName, string appPath)
        {
            //注册文件右键点击菜单
            RegistryKey fileShell = Registry.ClassesRoot.CreateSubKey("*\\shell");
            RegistryKey fileSubShell = fileShell.CreateSubKey(menuName);
            RegistryKey fileCommand = fileSubShell.CreateSubKey("command");
            fileCommand.SetValue("", "\"" + appPath + "\" \"%1\"");
            fileCommand.Close();
            fileSubShell.Close();
            fileShell.Close();
        }

        private void UnRegMenuRight(string menuName)     //用来撤销右键菜单的注册
        {
            // CreateSubKey opens the shell key or creates it; OpenSubKey only checks whether the
            // entry exists, and that handle is closed before the tree is deleted.
            RegistryKey shell = Registry.ClassesRoot.CreateSubKey("*\\shell");
            RegistryKey reg = shell.OpenSubKey(menuName);
            if (reg != null)
            {
                reg.Close();
                shell.DeleteSubKeyTree(menuName);
            }
            shell.Close();
        }

        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);
        }

        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);
            UnRegMenuRight(menuName);
        }

        public override void Uninstall(IDictionary savedState)
        {
            base.Uninstall(savedState);
            UnRegMenuRight(menuName);

            if (Directory.Exists(AppDataFolder))
            {
                try
                {
                    Directory.Delete(AppDataFolder, true);
                }
                catch
                {
                }
            }
        }
    }
}
