/*
 * Reports the running Windows version and the installed Internet Explorer version. The browser
 * version is read from the local machine registry, and its leading number is parsed as the major
 * version.
 */
using Microsoft.Win32;
using System;

namespace Pelranix.BelteDex.parts
{
    public static class VersionChecker
    {
        /// <summary>
        /// Environment.OSVersion depends on the application manifest and can report an older
        /// version than the one installed.
        /// </summary>
        public static Version WindowsVersion
        {
            get { return Environment.OSVersion.Version; }
        }

        public static int WindowsMajorVersion
        {
            get
            {
                return WindowsVersion.Major;
            }
        }


        /// <summary>
        /// インターネット エクスプローラーのバージョン取得
        /// 
        /// 例: 9.11.9600.17498
        /// </summary>
        /// <returns>バージョンを含んだ文字列。取得出来ない場合はnull値。</returns>
        public static string InternetExplorerVersion
        {
            // A missing key leaves ieKey null, so GetValue throws, and a non-string value fails
            // the cast. Both exceptions are caught and give null. svcVersion is preferred, and
            // Version is read only when svcVersion is absent.
            get
            {
                try
                {
                    using (var ieKey = Registry.LocalMachine
                        .OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
                    {
                        return (string)(ieKey.GetValue("svcVersion")
                            ?? ieKey.GetValue("Version"));
                    }
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// "11.0.9600.17498" gives 11. A null or blank version, or a first part that is not an
        /// integer, gives 0.
        /// </summary>
        public static int InternetExplorerMajorVersion
        {
            get
            {
                string version = InternetExplorerVersion;
                if (!String.IsNullOrWhiteSpace(version))
                {
                    var versions = version.Split('.');
                    int majorVersion;

                    if (versions.Length > 0 && int.TryParse(versions[0], out majorVersion))
                    {
                        return majorVersion;
                    }
                }

                return 0;
            }
        }
    }
}
