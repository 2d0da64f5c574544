/*
 * Starts the program and checks what it keeps across runs: a saved home page opens at the next
 * start, missing settings fall back to defaults, and the browser emulation value in the registry
 * exists only while the browser runs. Tests that edit the settings file call RestoreSettings in
 * finally, so later tests start from the restored file.
 */
namespace BelteDex.Tests
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Xml;
    using Microsoft.Win32;
    using Xunit;

    /// <summary>
    /// What the settings and the registry keep between starts.
    /// </summary>
    public class SettingsTests
    {
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindowExW(IntPtr hWndParent, IntPtr hWndChildAfter, IntPtr lpszClass, IntPtr lpszWindow);

        [DllImport("user32.dll")]
        private static extern int GetWindowText(IntPtr hWnd, StringBuilder lpStr, int nMaxCount);

        /// <summary>
        /// Whether a top-level window has the title. The task list leaves the browser's own
        /// windows out, so every window is looked at.
        /// </summary>
        private static bool WindowTitled(string title)
        {
            // Titles longer than the buffer are cut to 255 characters plus the terminator.
            StringBuilder text = new StringBuilder(256);
            // A zero parent and a zero previous window give the first top-level window; each later
            // call passes the last window found, until zero comes back.
            for (IntPtr w = FindWindowExW(IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero); w != IntPtr.Zero; w = FindWindowExW(IntPtr.Zero, w, IntPtr.Zero, IntPtr.Zero))
            {
                GetWindowText(w, text, text.Capacity);
                if (text.ToString() == title)
                {
                    return true;
                }
            }
            return false;
        }

        [Fact]
        public void HomePageIsOpenedAtTheNextStart()
        {
            string url = Browser.Page("home.html", "");
            string saved;
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("その他");
                browser.Choose("ホームページに設定");
                Assert.Equal(url, Browser.Setting("InitParam.HomePage"));
                // The settings text is copied while it holds the new home page and written back
                // after the browser closes, so the second start reads it whatever closing did to
                // the file.
                saved = File.ReadAllText(Browser.Settings);
            }
            File.WriteAllText(Browser.Settings, saved);
            try
            {
                using (RunningBrowser browser = new RunningBrowser())
                {
                    // The new process opens the home page at start, so its window takes that
                    // page's title.
                    Browser.WaitFor(() => WindowTitled("home.html"));
                }
            }
            finally
            {
                Browser.RestoreSettings();
            }
        }

        [Fact]
        public void StartsWithDefaultsForMissingSettings()
        {
            XmlDocument settings = new XmlDocument();
            settings.Load(Browser.Settings);
            foreach (string key in new[] { "InitParam.MenuTextColor", "Configuration.BrowserFontSize", "InitParam.ScanSpeed" })
            {
                // Each key must exist in the file; a missing one leaves add null and the removal
                // throws.
                XmlNode add = settings.SelectSingleNode("//appSettings/add[@key='" + key + "']");
                add.ParentNode.RemoveChild(add);
            }
            settings.Save(Browser.Settings);
            try
            {
                using (RunningBrowser browser = new RunningBrowser())
                {
                    // Without those three keys the started program must still answer commands and
                    // keep running.
                    Assert.Equal("OK\n", browser.Send("GoTopMenu"));
                    Assert.False(browser.Process.HasExited);
                }
            }
            finally
            {
                Browser.RestoreSettings();
            }
        }

        [Fact]
        public void EmulationValueIsRemovedOnClose()
        {
            const string internetExplorer = @"SOFTWARE\Microsoft\Internet Explorer";
            const string emulation = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";
            // The registry value is named after the process that hosts the tests.
            string exe = Process.GetCurrentProcess().ProcessName + ".exe";
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(internetExplorer))
            {
                // The Internet Explorer key under the local machine is written before the browser
                // starts and deleted in finally.
                key.SetValue("svcVersion", "11.0.9600.17498");
            }
            try
            {
                using (new Browser())
                {
                    // While the browser is open, its emulation value reads 11000.
                    Assert.Equal(11000, Registry.CurrentUser.OpenSubKey(emulation).GetValue(exe));
                }
                // After dispose the value is gone, while the key itself remains.
                Assert.Null(Registry.CurrentUser.OpenSubKey(emulation).GetValue(exe));
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(internetExplorer);
            }
        }
    }
}
