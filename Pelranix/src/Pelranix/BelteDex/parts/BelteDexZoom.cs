/*
 * Applies the font-size scheme to browser zoom: menu labels with a one-character mark, bare
 * percentage labels stored in configuration, and CSS zoom declarations, all indexed by ZoomType.
 * The constructor loads the saved label and the two flags, sets the range to every level, and then
 * parses the label. Lookups fall back to 100% when nothing matches. GetCurZoomRateInt and
 * GetCurRateDouble turn the current label into numbers, and SaveZoomInfo writes the chosen label
 * back to the .config file through ExchangeConfigValue.
 */
using System;
using System.Configuration;

namespace Pelranix.BelteDex.parts
{
    class BelteDexZoom
    {
        private const string ZOOM_MARK   = "＊";
        private const string ZOOM_NOMARK = "　";
        /// <summary>
        /// The values run from 0 to 9 and index ZoomString and ZoomStyle directly, so all three
        /// must keep the same order.
        /// </summary>
        private enum ZoomType {Zoom400=0,Zoom300,Zoom250,Zoom200,Zoom175,Zoom150,Zoom125,Zoom100,Zoom75,Zoom50};
        private string[] ZoomString = { "400%", "300%", "250%", "200%", "175%", "150%", "125%", "100%", "75%", "50%" };
        /// <summary>
        /// Unlike the font-size styles, these have no trailing ';', so SetZoomTypeByStyle compares
        /// the split segments exactly as they are.
        /// </summary>
        private string[] ZoomStyle    = { "zoom:400%", "zoom:300%", "zoom:250%", "zoom:200%", "zoom:175%", "zoom:150%", "zoom:125%", "zoom:100%", "zoom:75%", "zoom:50%" };
        private ZoomType BrowserZoom;
        private ZoomType BrowserZoomMin;
        private ZoomType BrowserZoomMax;
        private string ConfBrowserZoom     = "Configuration.BrowserZoom";
        private string ConfBrowserZoomSave = "Configuration.BrowserZoomSave";
        private string ConfBrowserZoomTemp = "Configuration.BrowserZoomTemp";
        private bool configsavef;
        private bool temporary;

        public BelteDexZoom()
        {
            ConfigSaveInfo = BelteDexConfig.GetConfigBoolean(ConfBrowserZoomSave, true);
            ConfigTemporary = BelteDexConfig.GetConfigBoolean(ConfBrowserZoomTemp, false);

            string sizestring = BelteDexConfig.GetConfigString(ConfBrowserZoom, GetDefaultZoomString());

            // The range covers all ten levels. It must be set before SetZoomType, because both
            // bounds default to Zoom400 and the lookup would otherwise see only 400%.
            BrowserZoomMin = ZoomType.Zoom400;
            BrowserZoomMax = ZoomType.Zoom50;
            SetZoomType(sizestring);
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
        public string GetDefaultZoomString() { return ZoomString[(int)ZoomType.Zoom100]; }

        public string[] DisplayItems()
        {
            // Every level is listed in enum order, so item i is ZoomType i, and only the current
            // level carries the mark.
            string[] items = new string[ZoomString.Length];

            for (int i = 0; i < ZoomString.Length; i++ )
            {
                if (i == (int)BrowserZoom)
                    items[i] = ZOOM_MARK   + ZoomString[i];
                else
                    items[i] = ZOOM_NOMARK + ZoomString[i];
            }
            return items;
        }

        public void SetZoomType(string value)
        {
            // The value must be non-empty. A stored bare label such as "150%" becomes "＊150%"
            // before the lookup.
            string mark = value.Substring(0, ZOOM_MARK.Length);

            if (mark == ZOOM_MARK || mark == ZOOM_NOMARK)
                BrowserZoom = GetZoomType(value);
            else
                BrowserZoom = GetZoomType(ZOOM_MARK + value);
        }

        public void SetZoomTypeByStyle(string style)
        {
            string[] stylesplit = style.Split(new char[] { ';' });

            foreach (string s in stylesplit)
            {
                // For "zoom:125%;color:red", the first segment matches exactly and gives Zoom125.
                // "zoom:1.25" and " zoom:125%" both give Zoom100. If no segment contains zoom:,
                // the level stays unchanged.
                if (-1 != s.IndexOf("zoom:"))
                {
                    BrowserZoom = GetZoomTypeByStyle(s);
                    break;
                }
            }
        }

        public string GetStyleString(string item)
        {
            return ZoomStyle[(int)GetZoomType(item)];
        }

        public string GetStyleString(int type)
        {
            // There is no range check, so type must lie between 0 and 9.
            return ZoomStyle[type];
        }

        public string GetStyleString()
        {
            return ZoomStyle[(int)BrowserZoom];
        }

        public int GetCurZoomRateInt()
        {
            string v = ZoomString[(int)BrowserZoom];
            // Drops the trailing '%': "175%" becomes "175", which parses to 175.
            v = v.Substring(0, v.Length - 1);
            return int.Parse(v);
        }

        public double GetCurRateDouble()
        {
            string v = ZoomString[(int)BrowserZoom].Trim();

            string n = v.Substring(0, v.Length - 1);
            // Converts a percentage to a factor: "75%" becomes "75", and 75 / 100 gives 0.75.
            double d = double.Parse(n) / 100;

            return d;
        }

        public string GetSizeString(string item)
        {
            // Assumes a one-character prefix, as the DisplayItems entries have.
            return item.Substring(ZOOM_MARK.Length);
        }

        public string GetSizeString(int type)
        {
            return ZoomString[type];
        }

        public string GetSizeString()
        {
            return ZoomString[(int)BrowserZoom];
        }

        public void SaveZoomInfo(string item)
        {
            // Stores the label without its mark, and only when saving is on.
            if (configsavef)
                ExchangeConfigValue(ConfBrowserZoom, GetSizeString(item));
        }

        private ZoomType GetZoomType(string item)
        {
            string itemsize = item.Substring(ZOOM_MARK.Length);

            // A shortcut for the default, since the loop would also find 100%. Unknown text ends
            // at Zoom100 as well.
            if (itemsize == ZoomString[(int)ZoomType.Zoom100])
                return ZoomType.Zoom100;

            for (int i = (int)BrowserZoomMin; i <= (int)BrowserZoomMax; i++)
            {
                if (itemsize == ZoomString[i])
                    return (ZoomType)i;
            }
            return ZoomType.Zoom100;
        }

        private ZoomType GetZoomTypeByStyle(string style)
        {
            if (style == ZoomStyle[(int)ZoomType.Zoom100])
                return ZoomType.Zoom100;

            for (int i = (int)BrowserZoomMin; i <= (int)BrowserZoomMax; i++)
            {
                if (style == ZoomStyle[i])
                    return (ZoomType)i;
            }
            return ZoomType.Zoom100;
        }

        /// <summary>
        /// Updates the assembly's .config file, then reloads the in-memory settings from it. Only
        /// an existing &lt;add&gt; key is changed.
        /// </summary>
        public void ExchangeConfigValue(string key, string value)
        {
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            string fn = asm.Location + ".config";

            System.Xml.XmlDocument xdoc = new System.Xml.XmlDocument();
            // With no resolver, DTDs or external entities named by the file are not fetched.
            xdoc.XmlResolver = null;
            xdoc.Load(fn);

            // Only the first add entry with this key changes. Any add node without a key attribute
            // throws.
            foreach (System.Xml.XmlNode node in xdoc["configuration"]["appSettings"])
            {
                if (node.Name == "add" && node.Attributes.GetNamedItem("key").Value == key)
                {
                    node.Attributes.GetNamedItem("value").Value = value;
                    break;
                }
            }
            xdoc.Save(fn);
            // Makes later AppSettings reads see the saved file rather than the cached section.
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}
