/*
 * Holds a menu tree as plain data, with no behaviour beyond getters and setters. Each MenuInfo
 * entry has a display name, a FunctionId, a list of SubFunction entries and, for submenus, a list
 * of child MenuInfo entries, so nesting child lists gives any depth. Code that builds a menu fills
 * these in through the constructors or setters, and code that shows or runs it reads them back.
 * NextAction and AnchorTab are stored alongside, but nothing in this class reads them.
 */
namespace Pelranix.BelteDex.Data
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One menu entry: a function id and either its subfunctions or, for submenus, a list of child
    /// entries.
    /// </summary>
    public class MenuInfo
    {
        /// <summary>
        /// Values are fixed and have gaps, so they may be stored or compared as numbers; do not
        /// renumber them.
        /// </summary>
        public enum FunctionId
        {
            None = 0,
            Link = 1,
            Button = 2,
            Select = 3,
            Text = 4,
            UrlCandidates = 5,
            Favorites = 6,
            BrowserFontSize = 7,
            Encode = 8,

            FavoritesAddFile = 9,

            BrowserBack = 10,
            BrowserForward = 11,
            BrowserTaskChange = 12,

            FavoritesDelFile = 13,
            FavoritesEX = 14,
            BrowserHomePage = 15,
            HomePage = 16,

            Exit = 21,

            SubMenu = 31,
            TopMenu = 32,
            MaximumSize = 35,
            NomalSize = 36,
            BrowserPageForward = 51,
            BrowserPageBack = 52,
            BrowserReNew = 53,
            BrowserPageUp = 54,
            BrowserPageDown = 55,
            CopyURL = 56,
            PrintPage = 57,
            BrowserPageLeft = 58,
            BrowserPageRight = 59,
            PelranixScan = 60,
            BrowserZoom = 61,
            MenuSeparate = 99,

        }

        public enum AnchorTab
        {
            None = 0,
            ATab = 1,
        }

        public enum NextAction
        {
            None = 0,
            /// <summary>
            /// Invalid is another name for None, so both are 0 and code cannot tell a stored
            /// Invalid from a stored None.
            /// </summary>
            Invalid = None,
            GoTopMenu = 1,
            SelectIndex0 = 2,
        }

        /// <summary>
        /// Unnumbered after None, so inserting a member shifts the values of all members after it.
        /// </summary>
        public enum SubFunctionId
        {
            None = 0,
            MenuReturn,
            SelectReturn,
            FavoritesAddFile,
            FavoritesParentDir,
            SubmenuReturn,
            FavoritesAddFileMenu,
            FavoritesDelFileMenu,
            /// <summary>
            /// Counting from None = 0, MenuSeparate here is 8, not 99 as in FunctionId, and
            /// FavoritesAddFile is 3 here against 9 there, so a value cast from one enum to the
            /// other changes its meaning.
            /// </summary>
            MenuSeparate,
        }

        private string name = "";
        /// <summary>
        /// The two lists start empty, so a new entry can be read or added to at once; the setters
        /// replace the whole list and can put null in its place.
        /// </summary>
        private List<SubFunction> subFunctionList = new List<SubFunction>();
        /// <summary>
        /// Until it is set, Func is None (0), as are SelectedNextAction and Anchor.
        /// </summary>
        private FunctionId func;
        private List<MenuInfo> menuInfoList = new List<MenuInfo>();
        private NextAction selectedNextAction;
        private AnchorTab anchor;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public List<SubFunction> SubFunctionList
        {
            get { return subFunctionList; }
            set { subFunctionList = value; }
        }

        public FunctionId Func
        {
            get { return func; }
            set { func = value; }
        }

        public List<MenuInfo> MenuInfoList
        {
            get { return menuInfoList; }
            set { menuInfoList = value; }
        }

        public NextAction SelectedNextAction
        {
            get { return selectedNextAction; }
            set { selectedNextAction = value; }
        }

        public AnchorTab Anchor
        {
            get { return anchor; }
            set { anchor = value; }
        }

        public class SubFunction
        {
            private string name = "";
            private SubFunctionId func;
            private AnchorTab anchor;

            public string Name
            {
                get { return name; }
                set { name = value; }
            }

            public SubFunctionId Func
            {
                get { return func; }
                set { func = value; }
            }
            public AnchorTab Anchor
            {
                get { return anchor; }
                set { anchor = value; }
            }
            /// <summary>
            /// Leaves Name as "" and Func and Anchor as None.
            /// </summary>
            public SubFunction()
            {
            }

            public SubFunction(string name, SubFunctionId func, AnchorTab anchor)
            {
                Name = name;
                Func = func;
                Anchor = anchor;

            }
        }

        public MenuInfo()
        {
        }

        /// <summary>
        /// Only the name is set; Func stays None and both lists stay empty.
        /// </summary>
        public MenuInfo(string name)
        {
            this.name = name;
        }

        public MenuInfo(string name, FunctionId func)
        {
            this.Name = name;
            this.Func = func;

        }

        /// <summary>
        /// The list given is kept by reference, so later changes the caller makes to it show in
        /// this entry.
        /// </summary>
        public MenuInfo(string name, FunctionId func, List<SubFunction> subFunctionList)
        {
            this.Name = name;
            this.Func = func;
            this.SubFunctionList = subFunctionList;

        }

        /// <summary>
        /// Constructors that take a child list always set Func to SubMenu.
        /// </summary>
        public MenuInfo(string name, List<MenuInfo> subMenuList)
        {
            this.Name = name;
            this.Func = FunctionId.SubMenu;
            this.MenuInfoList = subMenuList;
        }

        /// <summary>
        /// Both lists are kept by reference, and Func is SubMenu even when subMenuList is empty.
        /// </summary>
        public MenuInfo(string name, List<MenuInfo> subMenuList, List<SubFunction> subFunctionList)
        {
            this.Name = name;
            this.Func = FunctionId.SubMenu;
            this.SubFunctionList = subFunctionList;
            this.MenuInfoList = subMenuList;
        }

    }
}
