using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Windows;
using ExcelDiffCmn;
using ExcelDiffTool.Properties;

namespace ExcelDiffTool
{
    [RunInstaller(true)]
    public class Installer1 : Installer
    {
        private IContainer components;

        public Installer1()
        {
            InitializeComponent();
        }
        public override void Install(IDictionary stateSaver)
        {
            base.Install(stateSaver);

            bool needUpgrade = true;
            var excelDiffPath = Path.Combine(Reg.GetPath(), "ExcelDiff.exe");
            if (File.Exists(excelDiffPath)) {
                var version = new Version(FileVersionInfo.GetVersionInfo(excelDiffPath).ProductVersion);
                if (version >= new Version(5, 2, 0, 0)) {
                    needUpgrade = false;
                }
            }
            if (needUpgrade)
            {
                // https://msdn.microsoft.com/en-us/library/system.windows.messageboxresult.aspx
                var result = MessageBox.Show(Resources.msgUpgradeExcelDiff, "ExcelDiffTool", MessageBoxButton.YesNoCancel);
                // Yes opens the homepage and lets setup continue, and No continues without it.
                if (result == MessageBoxResult.Yes)
                    Process.Start(ExcelDiffCmn.Properties.Resources.url_Homepage);
                else if (result == MessageBoxResult.Cancel) {
                    // Throwing from Install makes the installer framework abort the installation.
                    throw new ApplicationException("Install was canceled.");
                }
            }
        }

        /// <summary>
        /// Disposes the component container created in InitializeComponent before the base cleanup.
        /// </summary>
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
    }
}
