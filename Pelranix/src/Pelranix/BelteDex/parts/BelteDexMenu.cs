namespace Pelranix.BelteDex.parts
{
    using System.IO;
    using System.Xml.Serialization;
    using Pelranix.BelteDex.Data;

    /// <summary>
    /// Holds the menu tree that is read from the menu file shipped beside the exe.
    /// </summary>
    class BelteDexMenu
    {
        public const string MENU_FILE = "BelteDexMenu.xml";

        private MenuInfo topMenu;

        public MenuInfo TopMenu
        {
            get { return topMenu; }
        }

        /// <summary>
        /// メニューファイルを読み込む。読めない場合は例外を投げる。
        /// </summary>
        public void Initialize()
        {
            string dir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            XmlSerializer serializer = new XmlSerializer(typeof(MenuInfo));
            using (StreamReader reader = new StreamReader(Path.Combine(dir, MENU_FILE)))
            {
                this.topMenu = (MenuInfo)serializer.Deserialize(reader);
            }
        }
    }
}
