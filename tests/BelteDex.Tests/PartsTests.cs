/*
 * Tests the program's parts directly, without a window. It covers the config readers, the font
 * size, zoom and encoding pickers that build marked menu labels and styles, the favorites folder,
 * the message builders and parsers on both sides of a named channel, and the menu file. Each
 * picker keeps a current value that its Set calls change and its display and style calls read
 * back. The channel test opens both ends on one name, initializes both before writing and
 * finalizes both afterwards. The menu test moves the installed menu file away and back, so it
 * needs that file to be present.
 */
namespace BelteDex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Pelranix.BelteDex.ComnMem;
    using Pelranix.BelteDex.Data;
    using Pelranix.BelteDex.parts;
    using PelranixStandIn;
    using Xunit;

    public class PartsTests
    {
        [Fact]
        public void ConfigReadersFallBackToTheirDefault()
        {
            // The test host reads the program's own App.config.
            Assert.Equal("d", BelteDexConfig.GetConfigString("No.Such.Key", "d"));
            // A key that is present returns its stored text, here "0,0,0".
            Assert.Equal("0,0,0", BelteDexConfig.GetConfigString("InitParam.MenuTextColor", "d"));
            Assert.True(BelteDexConfig.GetConfigBoolean("No.Such.Key", true));
            // A value that does not parse as a boolean also falls back to the default.
            Assert.True(BelteDexConfig.GetConfigBoolean("InitParam.MenuTextColor", true));
            // The configured true wins over the false default.
            Assert.True(BelteDexConfig.GetConfigBoolean("Configuration.Maximized", false));
            Assert.Equal(7, BelteDexConfig.GetConfigInt("No.Such.Key", 7));
            // Text that is not a number falls back to the default; the numeric ScanSpeed reads as
            // 600.
            Assert.Equal(7, BelteDexConfig.GetConfigInt("InitParam.MenuTextColor", 7));
            Assert.Equal(600, BelteDexConfig.GetConfigInt("InitParam.ScanSpeed", 7));
            Assert.Equal(9f, BelteDexConfig.GetConfigFloat("InitParam.FontSize", 1f));
            // The home page value is not a number, so the float reader returns the default 1.
            Assert.Equal(1f, BelteDexConfig.GetConfigFloat("InitParam.HomePage", 1f));
        }

        [Fact]
        public void FontSizeItemsMarkersAndStyles()
        {
            BelteDexFontSize fontSize = new BelteDexFontSize();
            Assert.Equal(new[] { "＊自動", "　最大", "　大", "　中", "　小", "　最小" }, fontSize.DisplayItems());
            // Auto has no style, so the style string is null and no font-size rule is written.
            Assert.Null(fontSize.GetStyleString());

            // Set accepts the label with its leading marker space, or the bare size name as a few
            // lines below.
            fontSize.SetFontSizeType("　小");
            // Index 4 is small, and the star moves to it.
            Assert.Equal("＊小", fontSize.DisplayItems()[4]);
            Assert.Equal("font-size:small;", fontSize.GetStyleString());
            fontSize.SetFontSizeType("大");
            Assert.Equal("大", fontSize.GetSizeString());
            // Sizes outside the offered range, and unknown ones, are Auto.
            fontSize.SetFontSizeType("極大");
            Assert.Equal("自動", fontSize.GetSizeString());

            // The font-size value is found inside a longer style; x-small maps to the smallest
            // item.
            fontSize.SetFontSizeTypeByStyle("color:red;font-size:x-small;");
            Assert.Equal("最小", fontSize.GetSizeString());
            // A style without font-size leaves the size unchanged.
            fontSize.SetFontSizeTypeByStyle("color:red;");
            Assert.Equal("最小", fontSize.GetSizeString());
            // Given a label, GetSizeString strips the marker and returns the bare name.
            Assert.Equal("中", fontSize.GetSizeString("＊中"));
        }

        [Fact]
        public void ZoomItemsMarkersAndRates()
        {
            BelteDexZoom zoom = new BelteDexZoom();
            string[] items = zoom.DisplayItems();
            // Ten rates, largest first, so 400% is item 0 and the default 100% is item 7, marked.
            Assert.Equal(10, items.Length);
            Assert.Equal("＊100%", items[7]);
            Assert.Equal("　400%", items[0]);

            zoom.SetZoomType("　150%");
            Assert.Equal(150, zoom.GetCurZoomRateInt());
            // The same rate as an integer percent, as a factor (150 / 100 = 1.5) and as a zoom
            // style.
            Assert.Equal(1.5, zoom.GetCurRateDouble());
            Assert.Equal("zoom:150%", zoom.GetStyleString());
            // 110% is not one of the items, so the rate falls back to 100%.
            zoom.SetZoomType("110%");
            Assert.Equal("100%", zoom.GetSizeString());
            // The zoom value is read from inside a longer style: 75% gives 0.75.
            zoom.SetZoomTypeByStyle("color:red;zoom:75%");
            Assert.Equal(0.75, zoom.GetCurRateDouble());
        }

        [Fact]
        public void EncodeItemsAndNames()
        {
            BelteDexEncode encode = new BelteDexEncode();
            Assert.Equal(new[] { "＊ＵＴＦ－８", "　シフトＪＩＳ", "　ＥＵＣ" }, encode.DisplayItems());
            // The default encoding is given by its web name, and the star moves to the matching
            // item.
            encode.SetDefaultEncodeType("shift_jis");
            Assert.Equal("＊シフトＪＩＳ", encode.DisplayItems()[1]);
            Assert.Equal("shift_jis", encode.GetEncodeString());
            // An unknown name falls back to utf-8.
            encode.SetDefaultEncodeType("iso-2022-jp");
            Assert.Equal("utf-8", encode.GetEncodeString());
            // SetEncodeType takes the bare label and maps it to its web name.
            encode.SetEncodeType("ＥＵＣ");
            Assert.Equal("euc-jp", encode.GetEncodeString());
            Assert.Equal("shift_jis", encode.GetEncodeString("　シフトＪＩＳ"));

            // The document bytes are kept so they can be decoded again; euc-jp bytes decoded as
            // euc-jp give the text back.
            encode.DocStreamSave(Encoding.GetEncoding("euc-jp").GetBytes("日本語"));
            Assert.Equal("日本語", encode.GetDocEncodeString("euc-jp"));
        }

        [Fact]
        public void FavoritesAreAddedListedAndDeletedInTheCurrentFolder()
        {
            // A fresh folder under the temp path, deleted in finally, keeps these files apart from
            // the real favorites.
            DirectoryInfo folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "beltedex-favorites-" + Guid.NewGuid()));
            try
            {
                folder.CreateSubdirectory("sub");
                File.WriteAllText(Path.Combine(folder.FullName, "sub", "deep.url"), "[InternetShortcut]\nURL=http://localhost/deep\n");
                // A shortcut without a URL line shows that such files are left out of the
                // listings.
                File.WriteAllText(Path.Combine(folder.FullName, "nourl.url"), "[InternetShortcut]\n");
                PelranixFavorites favorites = new PelranixFavorites();
                // Passing a folder makes it the current one, where the adds and deletes below
                // happen.
                favorites.GetFavorites(folder);

                // Characters not allowed in file names are dropped from the title, so "a/b:c*?"
                // becomes abc.url; a second add with the same title gets " (1)" rather than
                // overwriting the first.
                favorites.AddFavorites(new UrlInfo("a/b:c*?", "http://localhost/1"));
                favorites.AddFavorites(new UrlInfo("a/b:c*?", "http://localhost/2"));
                Assert.True(File.Exists(Path.Combine(folder.FullName, "abc.url")));
                Assert.True(File.Exists(Path.Combine(folder.FullName, "abc (1).url")));

                List<object> listed = favorites.GetFavorites();
                // Subfolders come before shortcuts in the listing.
                Assert.Equal("sub", Assert.IsType<DirectoryInfo>(listed[0]).Name);
                List<UrlInfo> urls = listed.OfType<UrlInfo>().OrderBy(u => u.Title).ToList();
                // The shortcut without a URL gives no entry, and titles are the file names without
                // extension.
                Assert.Equal(new[] { "abc", "abc (1)" }, urls.Select(u => u.Title));
                Assert.Equal("http://localhost/1", urls[0].Url);
                // MakeUrlInfoAll also walks subfolders, adding deep, and still leaves out the
                // shortcut without a URL.
                Assert.Equal(new[] { "abc", "abc (1)", "deep" }, PelranixFavorites.MakeUrlInfoAll(folder).Select(u => u.Title).OrderBy(t => t));

                favorites.DelFavorites(new UrlInfo("a/b:c*?", "http://localhost/1"));
                // Only abc.url is removed; abc (1).url stays.
                Assert.False(File.Exists(Path.Combine(folder.FullName, "abc.url")));
                Assert.True(File.Exists(Path.Combine(folder.FullName, "abc (1).url")));
                // Deleting a favorite that has no file does not throw.
                favorites.DelFavorites(new UrlInfo("gone", ""));
            }
            finally
            {
                folder.Delete(true);
            }
        }

        [Fact]
        public void BrowserToPelranixBuildsAndParsesMessages()
        {
            // Both ends open the same name; here the browser side writes and the other side reads.
            BrowserToPelranix browser = new BrowserToPelranix("MessageTest");
            Channel program = new Channel("MessageTest");
            Assert.True(browser.Initialize() && program.Initialize());
            try
            {
                browser.RestartBrowserUrlStudy("Macro", "NULL", new UrlInfo("Ti\ttle", "http://localhost/\t"), null);
                // Tabs inside the title and the address are dropped, since a tab separates the two
                // in StudyUrl, and the messages are joined by newlines.
                Assert.Equal("RestartBrowser(NULL)\nMacro\nStudyUrl(Title\thttp://localhost/)\n", program.SyncMemReadInfinite());
                // Answers the browser side so the exchange is complete.
                Assert.True(program.SyncMemWrite("OK\n"));
            }
            finally
            {
                // Finalize runs in finally, so a failed assertion still releases both ends.
                browser.Finalize();
                program.Finalize();
            }

            // A candidate line is a title, a tab and an address; the line without a tab and the
            // one with an extra field are dropped, leaving only A.
            List<UrlInfo> candidates = browser.AnalysisUrlCandidate("UrlCandidates\nA\thttp://a/\nno tab\nB\thttp://b/\tx\n");
            Assert.Equal("http://a/", Assert.Single(candidates).Url);
            // The header alone gives an empty list, while a reply with another header gives null.
            Assert.Empty(browser.AnalysisUrlCandidate("UrlCandidates\n"));
            Assert.Null(browser.AnalysisUrlCandidate("OK\n"));
            Assert.True(browser.AnalysisOkng("OK\n"));
            Assert.False(browser.AnalysisOkng("NG\n"));
            // A reply counts only as OK or NG with its newline; without it IsResponseOkng is false
            // and AnalysisOkng throws.
            Assert.False(browser.IsResponseOkng("OK"));
            Assert.Throws<ArgumentException>(() => browser.AnalysisOkng("OK"));
        }

        [Fact]
        public void PelranixToBrowserParsesCommands()
        {
            PelranixToBrowser commands = new PelranixToBrowser();
            // Splitting on newlines leaves an empty last item after the trailing newline.
            Assert.Equal(new[] { "Exit", "SetBold(True)", "" }, commands.IndicateSplit("Exit\nSetBold(True)\n"));
            Assert.True(commands.IsIndicateExit("Exit"));
            // Commands are matched whole, so ExitNow is not Exit and SetMacroAtInputEnd is not
            // SetMacroAtInput.
            Assert.False(commands.IsIndicateExit("ExitNow"));
            Assert.False(commands.IsIndicateSetMacroAtInput("SetMacroAtInputEnd(x)"));
            Assert.True(commands.IsIndicateSetMacroAtInputEnd("SetMacroAtInputEnd(x)"));
            Assert.Equal("x", commands.AnalysisSetMacroAtInputEnd("SetMacroAtInputEnd(x)"));
            // The argument runs from the first opening parenthesis to the last closing one, so
            // parentheses inside a URL stay.
            Assert.Equal("http://localhost/a(b)", commands.AnalysisEventUrl("EventUrl(http://localhost/a(b))"));
            Assert.True(commands.AnalysisSetBold("SetBold(True)"));
            Assert.Equal(10.5f, commands.AnalysisSetFontSize("SetFontSize(10.5)"));
            Assert.Equal(6, commands.AnalysisSetScanSpeed("SetScanSpeed(6)"));
            // An empty argument does not parse as a number, so the read throws.
            Assert.Throws<FormatException>(() => commands.AnalysisSetTimerWait("SetTimerWait()"));
        }

        [Fact]
        public void MenuFileOffersEveryFunction()
        {
            BelteDexMenu menu = new BelteDexMenu();
            // Initialize reads the menu file into a tree rooted at TopMenu.
            menu.Initialize();
            Assert.Equal(MenuInfo.FunctionId.TopMenu, menu.TopMenu.Func);
            List<MenuInfo> all = new List<MenuInfo>();
            // walk starts as null so that the lambda can call itself through the variable.
            Action<MenuInfo> walk = null;
            walk = m =>
            {
                all.Add(m);
                m.MenuInfoList.ForEach(walk);
            };
            walk(menu.TopMenu);

            MenuInfo.FunctionId[] offered =
            {
                MenuInfo.FunctionId.Link, MenuInfo.FunctionId.Button, MenuInfo.FunctionId.Select, MenuInfo.FunctionId.Text,
                MenuInfo.FunctionId.UrlCandidates, MenuInfo.FunctionId.Favorites, MenuInfo.FunctionId.FavoritesEX,
                MenuInfo.FunctionId.FavoritesAddFile, MenuInfo.FunctionId.FavoritesDelFile, MenuInfo.FunctionId.BrowserFontSize,
                MenuInfo.FunctionId.BrowserZoom, MenuInfo.FunctionId.Encode, MenuInfo.FunctionId.BrowserTaskChange,
                MenuInfo.FunctionId.BrowserBack, MenuInfo.FunctionId.BrowserForward, MenuInfo.FunctionId.BrowserPageBack,
                MenuInfo.FunctionId.BrowserPageForward, MenuInfo.FunctionId.BrowserReNew, MenuInfo.FunctionId.BrowserPageUp,
                MenuInfo.FunctionId.BrowserPageDown, MenuInfo.FunctionId.BrowserPageLeft, MenuInfo.FunctionId.BrowserPageRight,
                MenuInfo.FunctionId.CopyURL, MenuInfo.FunctionId.PrintPage, MenuInfo.FunctionId.PelranixScan,
                MenuInfo.FunctionId.MaximumSize, MenuInfo.FunctionId.NomalSize, MenuInfo.FunctionId.BrowserHomePage,
                MenuInfo.FunctionId.Exit, MenuInfo.FunctionId.SubMenu, MenuInfo.FunctionId.MenuSeparate,
            };
            // Except leaves the functions never found in the tree; an empty result means each one
            // appears at least once.
            Assert.Empty(offered.Except(all.Select(m => m.Func)));
            Assert.Contains(all, m => m.Anchor == MenuInfo.AnchorTab.ATab);

            // Every list menu starts with its return row; Select has its own return second, and a
            // menu inside the submenu can go back to it.
            foreach (MenuInfo list in all.Where(m => m.SubFunctionList.Count > 0))
            {
                Assert.Equal(MenuInfo.SubFunctionId.MenuReturn, list.SubFunctionList[0].Func);
            }
            // The select list has its own return as its second row, after the main-menu return.
            Assert.Equal(MenuInfo.SubFunctionId.SelectReturn, all.Single(m => m.Func == MenuInfo.FunctionId.Select).SubFunctionList[1].Func);
            MenuInfo sub = all.Single(m => m.Func == MenuInfo.FunctionId.SubMenu);
            // A menu inside the submenu has a row back to the submenu.
            Assert.Contains(sub.MenuInfoList, m => m.SubFunctionList.Any(f => f.Func == MenuInfo.SubFunctionId.SubmenuReturn));
            Assert.All(all.Where(m => m.Func == MenuInfo.FunctionId.FavoritesAddFile), m => Assert.Contains(m.SubFunctionList, f => f.Func == MenuInfo.SubFunctionId.FavoritesAddFile));

            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, BelteDexMenu.MENU_FILE);
            // With the file moved away Initialize must fail; the file is moved back in finally so
            // the other tests still find it.
            File.Move(file, file + ".moved");
            try
            {
                Assert.ThrowsAny<Exception>(() => new BelteDexMenu().Initialize());
            }
            finally
            {
                File.Move(file + ".moved", file);
            }
        }
    }
}
