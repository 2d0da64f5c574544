/*
 * Maps browser font-size choices between three forms: a menu label with a one-character prefix, a
 * bare label stored in configuration, and a CSS font-size declaration. The constructor reads the
 * saved label and the two flags from configuration, fixes the selectable range, and then parses
 * the label into the current size. The range must be set first, because every label and style
 * lookup searches only inside it. DisplayItems builds the menu with the current size marked, the
 * Get and Set methods translate between the three forms, and SaveFontSizeInfo writes the chosen
 * label back to the .config file through ExchangeConfigValue.
 */
using System;
using System.Configuration;

namespace Pelranix.BelteDex.parts
{
    class BelteDexFontSize
    {
        /// <summary>
        /// Every menu item starts with one of these two single-character prefixes, and the marked
        /// one flags the current size; GetSizeString and GetFontSizeType strip either prefix by
        /// length alone.
        /// </summary>
        private const string FONTSIZE_MARK   = "＊";
        private const string FONTSIZE_NOMARK = "　";
        /// <summary>
        /// The enum values double as indexes into FontSizeString and FontSizeStyle, so all three
        /// must keep the same order.
        /// </summary>
        private enum FontSizeType { Huge = 0, Largest = 1, Large = 2, Medium = 3, Small = 4, Smallest = 5, Tiny = 6, Auto = 7 };
        private string [] FontSizeString   = { "極大", "最大", "大", "中", "小", "最小", "極小", "自動" };
        /// <summary>
        /// Auto has no CSS value, so GetStyleString returns null for it.
        /// </summary>
        private string [] FontSizeStyle    = { "font-size:xx-large;", "font-size:x-large;", "font-size:large;", "font-size:medium;", "font-size:small;", "font-size:x-small;", "font-size:xx-small;", null };
        private FontSizeType BrowserFontSize;
        private FontSizeType BrowserFontSizeMin;
        private FontSizeType BrowserFontSizeMax;
        private string ConfBrowserFontSize     = "Configuration.BrowserFontSize";
        private string ConfBrowserFontSizeSave = "Configuration.BrowserFontSizeSave";
        private string ConfBrowserFontSizeTemp = "Configuration.BrowserFontSizeTemp";
        private bool configsavef;
        private bool temporary;

        public BelteDexFontSize()
        {
            ConfigSaveInfo = BelteDexConfig.GetConfigBoolean(ConfBrowserFontSizeSave, true);
            ConfigTemporary = BelteDexConfig.GetConfigBoolean(ConfBrowserFontSizeTemp, false);

            string fsizestring = BelteDexConfig.GetConfigString(ConfBrowserFontSize, GetDefaultFontSizeString());

            // Only Largest through Smallest are offered and matched, so Huge or Tiny labels and
            // styles resolve to Auto. These bounds must be set before SetFontSizeType: both
            // default to Huge, and the lookup would otherwise search only index 0.
            BrowserFontSizeMin = FontSizeType.Largest;
            BrowserFontSizeMax = FontSizeType.Smallest;
            SetFontSizeType(fsizestring);
        }
        public bool ConfigSaveInfo
        {
            get { return configsavef; }
            set { configsavef = value; }
        }
        public bool ConfigTemporary
        {
            get { return temporary; }
            set { temporary = value; }
        }
        public string GetDefaultFontSizeString() { return FontSizeString[(int)FontSizeType.Auto]; }

        public string[] DisplayItems()
        {
            // There is one slot for each size from Min to Max plus one for Auto, which comes
            // first: 5 - 1 + 1 + 1 = 6 items.
            string[] items = new string[BrowserFontSizeMax - BrowserFontSizeMin + 1 + 1];

            if (FontSizeType.Auto == BrowserFontSize)
                items[0] = FONTSIZE_MARK   + FontSizeString[(int)FontSizeType.Auto];
            else
                items[0] = FONTSIZE_NOMARK + FontSizeString[(int)FontSizeType.Auto];

            for (int i = (int)BrowserFontSizeMin, j = 1; i <= (int)BrowserFontSizeMax; i++, j++)
            {
                if (i == (int)BrowserFontSize)
                    items[j] = FONTSIZE_MARK   + FontSizeString[i];
                else
                    items[j] = FONTSIZE_NOMARK + FontSizeString[i];
            }
            return items;
        }

        public void SetFontSizeType(string value)
        {
            // The value must be non-empty. A bare label, such as one read from configuration, gets
            // the mark prepended so that GetFontSizeType can always strip one prefix character.
            string mark = value.Substring(0, FONTSIZE_MARK.Length);

            if (mark == FONTSIZE_MARK || mark == FONTSIZE_NOMARK)
                BrowserFontSize = GetFontSizeType(value);
            else
                BrowserFontSize = GetFontSizeType(FONTSIZE_MARK + value);
        }

        public void SetFontSizeTypeByStyle(string style)
        {
            // Matching is exact. For "color:red;font-size:small;", the segment "font-size:small"
            // becomes "font-size:small;" and gives Small. " font-size:small", with a leading
            // space, gives Auto. If no segment contains font-size:, the current size stays
            // unchanged.
            string[] stylesplit = style.Split(new char[] { ';' });

            foreach (string s in stylesplit)
            {
                if (-1 != s.IndexOf("font-size:"))
                {
                    // The split dropped the ';' that the style strings end in.
                    BrowserFontSize = GetFontSizeTypeByStyle(s + ";");
                    break;
                }
            }
        }

        public string GetStyleString(string item)
        {
            return FontSizeStyle[(int)GetFontSizeType(item)];
        }

        /// <summary>
        /// There is no range check, so type must lie between 0 and 7.
        /// </summary>
        public string GetStyleString(int type)
        {
            return FontSizeStyle[type];
        }

        public string GetStyleString()
        {
            return FontSizeStyle[(int)BrowserFontSize];
        }

        public string GetSizeString(string item)
        {
            // Assumes that item carries a one-character prefix, as the DisplayItems entries do.
            return item.Substring(FONTSIZE_MARK.Length);
        }

        public string GetSizeString(int type)
        {
            return FontSizeString[type];
        }

        public string GetSizeString()
        {
            return FontSizeString[(int)BrowserFontSize];
        }

        public void SaveFontSizeInfo(string item)
        {
            // Only the bare label is stored, without its mark; the constructor's call to
            // SetFontSizeType adds the mark again on the next load. Nothing is written when saving
            // is off.
            if (configsavef)
                ExchangeConfigValue(ConfBrowserFontSize, GetSizeString(item));
        }

        private FontSizeType GetFontSizeType(string item)
        {
            // Labels outside Min..Max, and unknown text, resolve to Auto rather than throwing.
            string itemsize = item.Substring(FONTSIZE_MARK.Length);

            if (itemsize == FontSizeString[(int)FontSizeType.Auto])
                return FontSizeType.Auto;

            for (int i = (int)BrowserFontSizeMin; i <= (int)BrowserFontSizeMax; i++)
            {
                if (itemsize == FontSizeString[i])
                    return (FontSizeType)i;
            }
            return FontSizeType.Auto;
        }

        private FontSizeType GetFontSizeTypeByStyle(string style)
        {
            if (style == FontSizeStyle[(int)FontSizeType.Auto])
                return FontSizeType.Auto;

            for (int i = (int)BrowserFontSizeMin; i <= (int)BrowserFontSizeMax; i++)
            {
                if (style == FontSizeStyle[i])
                    return (FontSizeType)i;
            }
            return FontSizeType.Auto;
        }

        /// <summary>
        /// Rewrites the assembly's .config file so the value survives a restart, then reloads the
        /// in-memory AppSettings, which cannot be set directly.
        /// </summary>
        public void ExchangeConfigValue(string key, string value)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string fn = asm.Location + ".config";

            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            // With no resolver, DTDs or external entities referenced by the file are not fetched
            // while loading.
            xdoc.XmlResolver = null;
            xdoc.Load(fn);

            // Non-add nodes such as comments are skipped. An add node without a key attribute
            // throws. If no entry has the key, the file is saved unchanged.
            foreach (System.Xml.XmlNode node in xdoc["configuration"]["appSettings"])
            {
                if (node.Name == "add" && node.Attributes.GetNamedItem("key").Value == key)
                {
                    node.Attributes.GetNamedItem("value").Value = value;
                    break;
                }
            }
            xdoc.Save(fn);
            // Makes ConfigurationManager reread appSettings from the file on the next access
            // instead of using its cached copy.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
