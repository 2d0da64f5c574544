/*
 * Adds a per-user browser-emulation registry value named after the running executable, and removes
 * it again later. KeySetting records in IsKeySetting whether the value is one it wrote or one that
 * already held the same setting. KeyDelete removes the value only when that flag is set.
 */
namespace Pelranix.BelteDex.parts
{
    using System.Diagnostics;
    using Microsoft.Win32;

    public class IERegKey
    {
        private const string FEATURE_BROWSER_EMULATION = "Software\\Microsoft\\Internet Explorer\\Main\\FeatureControl\\FEATURE_BROWSER_EMULATION";

        /// <summary>
        /// Becomes true only in KeySetting. When true, KeyDelete will remove the value, even if
        /// KeySetting found it already present rather than writing it.
        /// </summary>
        private bool isKeySetting;

        public IERegKey()
        {
            IsKeySetting = false;
        }

        public bool IsKeySetting
        {
            get { return isKeySetting; }
            set { isKeySetting = value; }
        }

        /// <summary>
        /// IE11以降の場合、ブラウザエミュレーションのレジストリ値を設定する
        /// </summary>
        public void KeySetting()
        {
            RegistryKey regKey = Registry.CurrentUser.CreateSubKey(FEATURE_BROWSER_EMULATION);
            string exeName = Process.GetCurrentProcess().ProcessName + ".exe";
            int ieMajorVersion = VersionChecker.InternetExplorerMajorVersion;
            int emulationValue = 11000;
            // Acts only when the reported major version is above 10. A missing value reads as 0
            // and is then written as a DWORD. A value that already equals 11000 is adopted. Any
            // other existing value is left alone and the flag stays false.
            if (ieMajorVersion > 10)
            {
                int currentValue = (int)regKey.GetValue(exeName, 0);
                if (currentValue == 0)
                {
                    regKey.SetValue(exeName, emulationValue, RegistryValueKind.DWord);
                    IsKeySetting = true;
                }
                else if (currentValue == emulationValue)
                {
                    IsKeySetting = true;
                }
            }
            regKey.Close();
        }

        /// <summary>
        /// 設定したレジストリ値を削除する
        /// </summary>
        public void KeyDelete()
        {
            if (IsKeySetting)
            {
                RegistryKey regKey = Registry.CurrentUser.CreateSubKey(FEATURE_BROWSER_EMULATION);
                string exeName = Process.GetCurrentProcess().ProcessName + ".exe";
                // DeleteValue without a second argument throws if the value is gone, so this
                // relies on the value still being present since KeySetting ran.
                regKey.DeleteValue(exeName);
                regKey.Close();
            }
        }
    }
}
