/*
 * Runs a web page inside a WebBrowser control that is driven through one column of list boxes: a
 * top menu, submenus, and lists of the page's links, buttons, choice inputs and text inputs, all
 * rebuilt on each page load. Only one list box is visible at a time. GetFocusList finds it,
 * scanning and Back/Next move its selection, and Decision acts on its selected row. Two
 * shared-memory channels link the form to another process: requests go out through
 * browserToPelranix, and indications arriving on pelranixToBrowser reach the UI thread through
 * Invoke. A separate cursor window, petecur, is kept over the chosen page element in screen
 * coordinates.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SHDocVw;
using System.Threading;
using Pelranix.Common.CommonMemory;
using Pelranix.BelteDex.parts;
using Pelranix.BelteDex.ComnMem;
using Pelranix.BelteDex.Data;

namespace Pelranix.BelteDex
{
    public partial class BelteDexMainForm : Form
    {
        /// <summary>
        /// ログ用インスタンス
        /// </summary>
        protected static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// CreateParams reads this name each time the window handle is created. The constructor
        /// logs the name that GetClassName returns, so a mismatch shows up in the debug log.
        /// </summary>
        public static string CLASS_NAME = "BelteDex";

        /// <summary>
        /// 設定/config値。候補数の初期値<br />
        /// URL移動時に候補を問い合わせる件数
        /// </summary>
        private const int DEFAULT_URLCANDIDATE_COUNT = 100;

        /// <summary>
        /// 設定/config値。スキャン停止時間の初期値
        /// </summary>
        private const int DEFAULT_SCAN_TIMER_WAIT     = 2000;

        /// <summary>
        /// 設定/config値。繰り返し回数の初期値
        /// </summary>
        private const int DEFAULT_TIMER_SAMEGROUP     = 3;

        /// <summary>
        /// 設定/config値。スキャン速度の初期値<br />
        /// timerのintervalにある
        /// </summary>
        private const int DEFAULT_SCANSPEED           = 600;

        /// <summary>
        /// 設定/config値。フォントサイズの初期値
        /// </summary>
        private const int DEFAULT_FONTSIZE            = 9;

        /// <summary>
        /// 設定/config値。太字の初期値
        /// </summary>
        private const bool DEFAULT_BOLD               = false;

        /// <summary>
        /// 設定/config値。ホームページの初期値
        /// </summary>
        private const string DEFAULT_HOMEPAGE         = "";

        /// <summary>
        /// 設定/config値。縦方向のスクロール幅デフォルト
        /// </summary>
        private const int DEFAULT_SCROLLWIDE_V        = 50;

        /// <summary>
        /// 設定/config値。横方向のスクロール幅デフォルト
        /// </summary>
        private const int DEFAULT_SCROLLWIDE_H        = 50;

        /// <summary>
        /// 設定/config値。メニューの文字色の初期値
        /// </summary>
        private const string DEFAULT_MENUTEXTCOLOR    = "0,0,0";

        /// <summary>
        /// フォント名
        /// </summary>
        private const string FONT_NAME = "MS UI Gothic";

        /// <summary>
        /// キーボードの切り替えに使うから持ってるだけ
        /// </summary>
        public class CfgFile{
            /// <summary>
            /// 事前定義/現在起動しているキーボード
            /// </summary>
            public const string DEFAULT = "";

            /// <summary>
            /// 事前定義/キーボードを変えない
            /// </summary>
            public const string NOCHANGE = "NULL";

            /// <summary>
            /// 事前定義/URL操作のキーボード
            /// </summary>
            public const string URL = "URL操作.cfg";

            /// <summary>
            /// 事前定義/URL操作2のキーボード
            /// </summary>
            public const string URL2 = "URL操作2.cfg";

            /// <summary>
            /// 事前定義/ひらがな入力のキーボード
            /// </summary>
            public const string HIRAGANA = "ひらがな.cfg";

            /// <summary>
            /// 事前定義/Win操作のキーボード
            /// </summary>
            public const string WIN = "Win操作.cfg";
        }


        #region コントロール変更用public変数
        /// <summary>
        /// Cursor window drawn over the selected page element. Every placement goes through
        /// MoveCurWin(x, y, width, height) in screen pixels or through MoveCurWinClear, and
        /// handlers check petecur.Created before touching it.
        /// </summary>
        public global::BelteDex.BelteDexCurWin petecur = new global::BelteDex.BelteDexCurWin();

        public global::BelteDex.BelteDexCurWin petecurP = new global::BelteDex.BelteDexCurWin();

        /// <summary>
        /// 座標計算用/カーソルの固定位置X、IEのフォームからの距離
        /// </summary>
        public int pelranixCurX = 0;

        /// <summary>
        /// 座標計算用/カーソルの固定位置Y、IEのフォームからの距離
        /// </summary>
        public int pelranixCurY = 0;

        /// <summary>
        /// 座標計算用/IEによって変動するIE座標X、IEのフォームからの距離
        /// </summary>
        public int pelranixScrX = 0;

        /// <summary>
        /// 座標計算用/IEによって変動するIE座標Y、IEのフォームからの距離
        /// </summary>
        public int pelranixScrY = 0;

        /// <summary>
        /// 座標計算用/カーソルの幅
        /// </summary>
        public int pelranixCurW = 0;

        /// <summary>
        /// 座標計算用/カーソルの高さ
        /// </summary>
        public int pelranixCurH = 0;

        /// <summary>
        /// 文書内の選択ボタン番号
        /// </summary>
        public int documentSelectedIndex = 0;

        /// <summary>
        /// 文書内の参照先
        /// </summary>
        public int selectDocumentElementType = 0;

        /// <summary>
        /// スキャンフラグ
        /// </summary>
        public bool scroll_flg = true;
        #endregion

        /// <summary>
        /// ブラウザ終了指示受信
        /// </summary>
        public bool belteDexClosing = false;

        /// <summary>
        /// BelteDex初回文書ロード時にズーム状態を取得したか
        /// </summary>
        private bool isLoadedZoom = false;

        /// <summary>
        /// KeySetting runs in the constructor and KeyDelete in FormClosed. The two calls are
        /// paired, so every exit path that reaches FormClosed undoes the setting.
        /// </summary>
        private IERegKey iERegKey = new IERegKey();
        /// <summary>
        /// Initialize runs in Load. TopMenu is the root that GoTopMenu returns to and that
        /// GetMenuInfo searches from after a page load.
        /// </summary>
        private BelteDexMenu belteDexMenu = new BelteDexMenu();
        /// <summary>
        /// Runs parallel to listBoxMenu: row i of the list box is topFuncList[i]. It is rebuilt
        /// after each load because the Back and Forward entries depend on the browser history.
        /// </summary>
        private List<object> topFuncList = new List<object>();
        /// <summary>
        /// The MenuInfo or SubFunction objects behind the rows of the menu list now shown.
        /// IsMenuSeparator and IsMenuAnchor index into it, so it must be replaced whenever the menu
        /// list box is refilled.
        /// </summary>
        private List<object> currentFuncList = new List<object>();
        /// <summary>
        /// Deferred focus target. SetListBoxSelectedIndex stores the visible list here, and
        /// listBox_KeyDown focuses it and clears it after a key has been handled.
        /// </summary>
        private ListBox listBoxFocus = null;
        /// <summary>
        /// The menu whose SubFunctionList supplies the leading rows of the visible list and whose
        /// SelectedNextAction decides what happens after a choice. GetMenuInfo and
        /// GetSubFunctionIndex start their search from it.
        /// </summary>
        private MenuInfo currentMenu = null;
        /// <summary>
        /// Start row recorded when Left or Right begins an anchor search. The anchor methods
        /// compare the current row against it to detect a full loop.
        /// </summary>
        private int locnMenuSelectedIndex = 0;
        /// <summary>
        /// Counts how many times an anchor search has passed the start row. Once it exceeds 1, the
        /// search puts the selection back on the start row and stops.
        /// </summary>
        private int locnMenuSelectedCount = 0;
        /// <summary>
        /// Set when a link, favorite or URL candidate starts a navigation.
        /// inputEndDataPelranixExchange reports the loaded page for URL learning and then clears
        /// the flag, so only those navigations are learned.
        /// </summary>
        private bool doWriteUrlStudyFlag = false;
        private bool maximized = false;
        private bool debugMode = false;
        /// <summary>
        /// Outgoing channel. It is initialized first in ComnMemInit, and it carries start, suspend,
        /// restart, end, keyboard and URL-learning requests, with replies delivered to callbacks
        /// such as CallbackResponse.
        /// </summary>
        private BrowserToPelranix browserToPelranix = new BrowserToPelranix();
        /// <summary>
        /// Incoming channel. CallbackIndicate receives its indications, writes a response on it,
        /// and registers itself again with IndicateRead after each batch.
        /// </summary>
        private PelranixToBrowser pelranixToBrowser = new PelranixToBrowser();
        /// <summary>
        /// The page cached by webBrowserDocumentLoadedSet. It stays null until the first load
        /// completes, and several list builders and decisions treat null as "no page to act on".
        /// </summary>
        private HtmlDocument document = null;
        /// <summary>
        /// Element last clicked by a link or button decision. If the click still raises NewWindow,
        /// that handler navigates to the element's href in this window and then clears this field.
        /// </summary>
        private HtmlElement NewWindowHtmlElement = null; //Link複数回対策
        /// <summary>
        /// Number of times scanning has wrapped from the last row to the first. timerScan_Tick
        /// compares it with scanTimerSameGroup, and Decision resets it to 0.
        /// </summary>
        private int scanCount = 0;
        /// <summary>
        /// Timer interval in milliseconds. A value of 0 means scanning is off; ScanStart refuses to
        /// start and SetScanSpeed stops the timer.
        /// </summary>
        private int scanSpeed = 0;
        /// <summary>
        /// Pause in milliseconds that timerScan_Tick sleeps after scanTimerSameGroup wraps.
        /// </summary>
        private int scanTimerWait = 0;
        /// <summary>
        /// Number of full passes over the list before the pause.
        /// </summary>
        private int scanTimerSameGroup = 0;
        private bool bold = false;
        private float fontSize = 0;
        private string homePage = DEFAULT_HOMEPAGE;
        /// <summary>
        /// Macro passed with SuspendBrowser when text input or a task switch hands control to the
        /// other process.
        /// </summary>
        private string macroAtInputString = "";
        /// <summary>
        /// Macro passed with RestartBrowser or RestartBrowserUrlStudy when a page loads while the
        /// browser is shown full width.
        /// </summary>
        private string macroAtInputEndString = "";
        /// <summary>
        /// Macro passed with EndBrowser from FormClosed when the exit did not come from the other
        /// process.
        /// </summary>
        private string macroAtEndString = "";
        /// <summary>
        /// Runs parallel to listBoxLink. The first entries are null placeholders, one per
        /// SubFunction row, so row i of the list box maps to elementLink[i].
        /// </summary>
        private List<HtmlElement> elementLink = new List<HtmlElement>();
        /// <summary>
        /// Parallel to listBoxButton, with the same null padding for the leading SubFunction rows.
        /// </summary>
        private List<HtmlElement> elementButton = new List<HtmlElement>();
        /// <summary>
        /// Parallel to listBoxSelect. Radio buttons, checkboxes and select elements all land here
        /// after a single null placeholder row.
        /// </summary>
        private List<HtmlElement> elementSelect = new List<HtmlElement>();
        /// <summary>
        /// Parallel to listBoxText. It holds text and password inputs followed by textareas, after
        /// null padding for the leading rows.
        /// </summary>
        private List<HtmlElement> elementText = new List<HtmlElement>();
        /// <summary>
        /// The select element whose options are listed in listBoxSelectOption. Its "multiple"
        /// attribute decides whether option choices are restored or kept.
        /// </summary>
        private HtmlElement saveSelectTag = null;

        /// <summary>
        /// Holds the page font-size choice. It is also used to write the home-page value to the
        /// config.
        /// </summary>
        private BelteDexFontSize beltedexfontsize = new BelteDexFontSize();
        /// <summary>
        /// Holds the zoom choice. GetCurRateDouble scales every element offset and scroll amount
        /// used for cursor placement.
        /// </summary>
        private BelteDexZoom beltedexzoom = new BelteDexZoom();
        /// <summary>
        /// Receives the raw page bytes on each load and rewrites the page in a chosen encoding.
        /// </summary>
        private BelteDexEncode beltedexencode = new BelteDexEncode();
        /// <summary>
        /// Pixels scrolled per page-up or page-down menu choice.
        /// </summary>
        private int scrollWideVertical = DEFAULT_SCROLLWIDE_V;
        /// <summary>
        /// Pixels scrolled per page-left or page-right menu choice.
        /// </summary>
        private int scrollWideHorizontal = DEFAULT_SCROLLWIDE_H;
        private Color colorMenuText = Color.Black;

        /// <summary>
        /// Parallel to listBoxSelectOption. The leading SubFunction objects come first, then the
        /// option HtmlElements.
        /// </summary>
        private List<object> selectOptionList = new List<object>();
        /// <summary>
        /// One status string per row of selectOptionList, compared against "true" and "false".
        /// Option rows start with the element's lower-cased selected attribute, and
        /// DecisionSelectOption toggles them.
        /// </summary>
        private List<string> selectOptionStatus = new List<string>();
        /// <summary>
        /// Row of the option last highlighted in a multiple select, or -1. It lets the next
        /// highlight restore that option's recorded state.
        /// </summary>
        private int selectOptionIndex = -1;

        /// <summary>
        /// Tracks the current favorites folder (CurrentDir) that listings, parent moves and
        /// AddFavorites act on.
        /// </summary>
        private PelranixFavorites pelranixFavorites = new PelranixFavorites();
        /// <summary>
        /// Shared by the four favorites list boxes, parallel to whichever one was filled last. Rows
        /// may be SubFunction, MenuInfo, UrlInfo or DirectoryInfo, and the decisions branch on the
        /// runtime type.
        /// </summary>
        private List<object> favoritesList = new List<object>();
        /// <summary>
        /// Number of URL candidates requested from the other process when the candidate list opens.
        /// </summary>
        private int urlcandidateCount = 0;
        /// <summary>
        /// Parallel to listBoxPredict. Null placeholders cover the leading rows, then one UrlInfo
        /// per candidate.
        /// </summary>
        private List<UrlInfo> urlCandidateList = new List<UrlInfo>();
        /// <summary>
        /// Parallel to listBoxTaskChange. Null placeholders cover the leading rows, then one entry
        /// per process returned by GetProcessList.
        /// </summary>
        private List<global::BelteDex.部品.BelteDexProcessData> taskCandidateList = new List<global::BelteDex.部品.BelteDexProcessData>();

        /// <summary>
        /// True only after both channels initialized. FormClosed skips every channel call when it
        /// is false, and ComnMemFinish clears it first.
        /// </summary>
        private bool IsComnMemInitCompleted = false;
        /// <summary>
        /// Set when the other process ordered the exit. FormClosed then skips EndBrowser, because
        /// that process has already been answered.
        /// </summary>
        private bool indicateExit = false;

        public BelteDexMainForm()
        {
            // Must run before the lines below, which touch webBrowser1, the window state and the
            // handle.
            InitializeComponent();
            // Done in the constructor so it is in place before Load navigates to the home page.
            this.iERegKey.KeySetting(); //IEを最新のモードで表示して、javascriptの実行を許可


            // frmBelteDexの表示
            maximized = BelteDexConfig.GetConfigBoolean("Configuration.Maximized", true);
            // Read before the handle exists, so the form is created maximized rather than resized
            // after Load.
            if (maximized)
            {
                this.WindowState = FormWindowState.Maximized;
            }

            //ウインドウクラス名前
            StringBuilder sb = new StringBuilder(256);
            // Reading this.Handle forces the window to be created here, so CreateParams, and with
            // it CLASS_NAME, takes effect before Load. The logged value should equal CLASS_NAME.
            GetClassName(this.Handle, sb, sb.Capacity);
            log.Debug("クラス名 = " + sb.ToString());

            // カーソルウインド表示用
            this.petecur.VisibleFlag = false;
            // The cursor window is created hidden and cleared at once. This makes petecur.Created
            // true before any scroll, move or resize handler checks it.
            this.petecur.Show();
            this.petecur.MoveCurWinClear();
        }

        /// <summary>
        /// ウインドウクラス名の設定
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                // base.CreateParams is taken first so every other window setting stays as Windows
                // Forms computes it; only the class name is replaced.
                CreateParams cp = base.CreateParams;
                // Gives the window the fixed class name "BelteDex", so another process can find it
                // by class rather than by title. The page title changes with every load because
                // DocumentCompleted copies it into Text.
                cp.ClassName = CLASS_NAME;
                return cp;
            }
        }

        /// <summary>
        /// Copies the window class name of hwnd into str, writing at most size characters.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetClassName(IntPtr hwnd, System.Text.StringBuilder str, int size);

        /// <summary>
        /// Each value goes through its setter, so the timer, text boxes and list fonts change
        /// together with the field.
        /// </summary>
        private void LoadConfig()
        {
            // 各種設定ファイルの読み込み
            bool inidebugMode = BelteDexConfig.GetConfigBoolean("Configuration.DebugMode", false);
            // Applied first because SetDebugMode calls SetControlSize, which sets the position of
            // the label and list boxes used by the rest of startup.
            SetDebugMode(inidebugMode);

            // The config value is in milliseconds; for example, 600 gives a timer interval of 600
            // and shows "6" in textScanSpeed.
            int inscanSpeed = BelteDexConfig.GetConfigInt("InitParam.ScanSpeed", DEFAULT_SCANSPEED);
            SetScanSpeed(inscanSpeed);

            // Milliseconds; for example, 2000 shows as "20" in textTimerWait.
            int inscanTimerWait = BelteDexConfig.GetConfigInt("InitParam.ScanTimerWait", DEFAULT_SCAN_TIMER_WAIT);
            SetScanTimerWait(inscanTimerWait);

            // A plain count with no scaling; for example, 3 means three full passes before each
            // pause.
            int inscanTimerSameGroup = BelteDexConfig.GetConfigInt("InitParam.TimerSameGroup", DEFAULT_TIMER_SAMEGROUP);
            SetScanTimerSameGroup(inscanTimerSameGroup);

            // Stored directly; only DecisionMenu and DecisionSubMenu read it when requesting
            // candidates.
            this.urlcandidateCount = BelteDexConfig.GetConfigInt("InitParam.UrlcandidateCount", DEFAULT_URLCANDIDATE_COUNT); //遅延の原因

            // GetConfigFloat receives the integer default 9, which converts to 9.0f.
            float infontSize = BelteDexConfig.GetConfigFloat("InitParam.FontSize", DEFAULT_FONTSIZE);
            SetFontSize(infontSize);

            bool inbold = BelteDexConfig.GetConfigBoolean("InitParam.Bold", DEFAULT_BOLD);
            // SetBold keeps the size already set on listBoxMenu, so it runs after SetFontSize.
            SetBold(inbold);

            // When the key is missing, a built-in address is used. An empty configured value makes
            // Load show the top menu instead of navigating.
            this.homePage = BelteDexConfig.GetConfigString("InitParam.HomePage", "http://www.yahoo.co.jp/");
            this.textUrl.Text = this.homePage;

            // Both step sizes fall back to 50 px when the keys are missing.
            this.scrollWideVertical = BelteDexConfig.GetConfigInt("InitParam.scrollWideVertical", DEFAULT_SCROLLWIDE_V);
            this.scrollWideHorizontal = BelteDexConfig.GetConfigInt("InitParam.scrollWideHorizontal", DEFAULT_SCROLLWIDE_H);

            string menuColor = BelteDexConfig.GetConfigString("InitParam.MenuTextColor", DEFAULT_MENUTEXTCOLOR);
            // The colour is written as "R,G,B"; for example, "255,0,0" gives red.
            string[] menuColorA = menuColor.Split(',');
            // Any value that does not split into exactly three parts leaves colorMenuText at
            // Color.Black.
            if (menuColorA.Length == 3)
            {
                this.colorMenuText = Color.FromArgb(Int32.Parse(menuColorA[0]), Int32.Parse(menuColorA[1]), Int32.Parse(menuColorA[2]));
            }
        }

        #region BelteDex Form method
        /// <summary>
        /// BelteDexを起動時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BelteDexMainForm_Load(object sender, EventArgs e)
        {
            // Config is applied before the shared memory opens, so a failed start still has sized
            // controls. Order in Load: config, channels, menu definition, list boxes, navigation,
            // then the channel listeners.
            LoadConfig();

            // ComnMemInit has already released any half-opened channel. Close then reaches
            // FormClosed with IsComnMemInitCompleted false, so only the registry cleanup runs
            // there.
            if (!ComnMemInit())
            {
                log.Fatal("共有メモリの初期化に失敗しました。");
                Close();
                return;
            }

            try
            {
                // A failure here comes after the channels are open. The Close below therefore runs
                // the full FormClosed shutdown, including EndBrowser.
                this.belteDexMenu.Initialize();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                Close();
                return;
            }
            // Must be set before the GetMenuInfo calls below, which search currentMenu and its
            // direct children only.
            currentMenu = this.belteDexMenu.TopMenu;

            this.listBoxMenu.Visible = true;
            // Fills listBoxMenu and keeps the parallel object list. GoTopMenu later copies it into
            // currentFuncList.
            this.topFuncList = SetListBoxTopMenu();

            this.listBoxLink.Visible = false;
            // GetMenuInfo returns null when Link is not a direct child of the top menu.
            // ListBoxInit then just leaves the list empty.
            ListBoxInit(this.listBoxLink, GetMenuInfo(MenuInfo.FunctionId.Link));
            this.listBoxButton.Visible = false;
            ListBoxInit(this.listBoxButton, GetMenuInfo(MenuInfo.FunctionId.Button));
            this.listBoxSelect.Visible = false;
            this.listBoxSelect.Items.Clear();
            // The select list gets only the first SubFunction's name. webBrowserDocumentLoadedSet
            // repeats this and pairs it with a single null element.
            MenuInfo select = GetMenuInfo(MenuInfo.FunctionId.Select);
            if (select != null)
            {
                this.listBoxSelect.Items.Add(select.SubFunctionList[0].Name);
            }
            this.listBoxText.Visible = false;
            ListBoxInit(this.listBoxText, GetMenuInfo(MenuInfo.FunctionId.Text));

            this.listBoxFavorites.Visible = false;
            ListBoxInit(this.listBoxFavorites, GetMenuInfo(MenuInfo.FunctionId.Favorites));

            this.listBoxPredict.Visible = false;
            ListBoxInit(this.listBoxPredict, GetMenuInfo(MenuInfo.FunctionId.UrlCandidates));

            this.listBoxSubMenu.Visible = false;
            this.listBoxSelectOption.Visible = false;

            this.listBoxBrowserFontSize.Visible = false;
            ListBoxInit(this.listBoxBrowserFontSize, GetMenuInfo(MenuInfo.FunctionId.BrowserFontSize));
            this.listBoxBrowserZoom.Visible = false;
            ListBoxInit(this.listBoxBrowserZoom, GetMenuInfo(MenuInfo.FunctionId.BrowserZoom));
            this.listBoxEncode.Visible = false;
            ListBoxInit(this.listBoxEncode, GetMenuInfo(MenuInfo.FunctionId.Encode));
            this.listBoxFavoritesAddFile.Visible = false;
            ListBoxInit(this.listBoxFavoritesAddFile, GetMenuInfo(MenuInfo.FunctionId.FavoritesAddFile));
            this.listBoxTaskChange.Visible = false;
            ListBoxInit(this.listBoxTaskChange, GetMenuInfo(MenuInfo.FunctionId.BrowserTaskChange));
            this.listBoxFavoritesDelFile.Visible = false;
            ListBoxInit(this.listBoxFavoritesDelFile, GetMenuInfo(MenuInfo.FunctionId.FavoritesDelFile));

            // All fifteen list boxes share the configured colour, replacing the red and fuchsia
            // set in the designer.
            this.listBoxMenu.ForeColor = colorMenuText;
            this.listBoxLink.ForeColor = colorMenuText;
            this.listBoxButton.ForeColor = colorMenuText;
            this.listBoxSelect.ForeColor = colorMenuText;
            this.listBoxText.ForeColor = colorMenuText;
            this.listBoxFavorites.ForeColor = colorMenuText;
            this.listBoxPredict.ForeColor = colorMenuText;
            this.listBoxSubMenu.ForeColor = colorMenuText;
            this.listBoxSelectOption.ForeColor = colorMenuText;
            this.listBoxBrowserFontSize.ForeColor = colorMenuText;
            this.listBoxBrowserZoom.ForeColor = colorMenuText;
            this.listBoxEncode.ForeColor = colorMenuText;
            this.listBoxFavoritesAddFile.ForeColor = colorMenuText;
            this.listBoxTaskChange.ForeColor = colorMenuText;
            this.listBoxFavoritesDelFile.ForeColor = colorMenuText;

            // Index 0 is CfgFile.DEFAULT, the empty string. Selecting it makes the debug buttons
            // send an empty keyboard name.
            this.cmbKeyboard.Items.Clear();
            this.cmbKeyboard.Items.Add(CfgFile.DEFAULT);
            this.cmbKeyboard.Items.Add(CfgFile.NOCHANGE);
            this.cmbKeyboard.Items.Add(CfgFile.HIRAGANA);
            this.cmbKeyboard.Items.Add(CfgFile.URL);
            this.cmbKeyboard.Items.Add(CfgFile.URL2);
            this.cmbKeyboard.Items.Add(CfgFile.WIN);
            this.cmbKeyboard.SelectedIndex = 0;

            // The page's own context menu is turned off, leaving the list boxes as the way to act
            // on the page.
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false; //右クリック

            //JavaScriptのデバッグメッセージを表示しない。
            this.webBrowser1.ScriptErrorsSuppressed = true; //JavaScriptのデバッグメッセージd非表示にする

            // An empty home page falls back to showing the top menu. Otherwise the browser
            // navigates first and the menu appears on DocumentCompleted.
            if (this.homePage != null && this.homePage != "")
            {
                // ホームページの表示
                SetBrowserUrl(this.homePage);
            }
            else
            {
                // トップメニューの表示
                GoTopMenu();
                // Focus goes to the menu only in this branch. After a navigation,
                // webBrowserDocumentLoadedSet focuses it when the page completes.
                this.listBoxMenu.Focus();
            }

            // Peteキー待ち開始
            this.pelranixToBrowser.IndicateRead(new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackIndicate));

            // ブラウザ起動通知
            this.browserToPelranix.StartBrowser(CfgFile.NOCHANGE, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
        }

        /// <summary>
        /// ブラウザ終了時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BelteDexMainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs before the shared-memory check, so the registry setting is removed even when
            // startup failed.
            this.iERegKey.KeyDelete();

            // Nothing was opened, so there is nothing to notify or finalize.
            if (!IsComnMemInitCompleted)
            {
                return;
            }

            // ブラウザ終了通知
            if (!indicateExit)
            {
                // The end macro goes out only when this side started the exit. An exit ordered by
                // the other process was already answered in CallbackIndicate.
                this.browserToPelranix.EndBrowser(this.macroAtEndString, CfgFile.NOCHANGE); //Peteスキャン
            }

            // Public flag raised before the listener threads are stopped.
            this.belteDexClosing = true;

            // Peteキー待ち終了
            this.browserToPelranix.ThreadExit();
            // Both channel threads are stopped before ComnMemFinish releases the shared memory
            // they read.
            this.pelranixToBrowser.ThreadExit();

            // 共有メモリの後始末
            ComnMemFinish();
        }

        private void BelteDexMainForm_Resize(object sender, EventArgs e)
        {
            // The browser's current Left decides the split, so resizing keeps whichever layout
            // (menu column or full width) is active.
            SetControlSize();
        }

        /// <summary>
        /// キー入力を取得する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BelteDexMainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+` toggles the debug panel. KeyPreview on the form lets this see keys aimed at
            // child controls.
            if ((Keys.Control == (e.Modifiers & Keys.Control)) &&
                e.KeyCode == Keys.Oemtilde)
            {
                SetDebugMode(!debugMode);
            }
        }

        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // The same toggle for keys pressed while the page has focus. IsInputKey lets the key
            // reach the control.
            if ((Keys.Control == (e.Modifiers & Keys.Control)) &&
                e.KeyCode == Keys.Oemtilde)
            {
                SetDebugMode(!debugMode);
                e.IsInputKey = true;
            }

            Keys k = e.KeyCode;
            switch (k)
            {
            // Escape inside the page always returns to the top menu and narrows the browser back
            // to the menu column.
            case Keys.Escape:
                GoTopMenu();
                break;
            default:
                break;
            }
        }

        private void listBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Navigation keys are marked handled so only the custom movement below changes the
            // selection.
            switch (e.KeyCode)
            {
            case Keys.Return:
            case Keys.PageUp:
            case Keys.PageDown:
            case Keys.End:
            case Keys.Home:
            case Keys.Left:
            case Keys.Up:
            case Keys.Right:
            case Keys.Down:
                e.Handled = true;
                break;
            default:
                break;
            }

            // Captured before acting. A decision that reaches SetListBoxSelectedIndex overwrites
            // it with the list then visible, so the focus call at the end follows that list.
            listBoxFocus = GetFocusList();
            ListBox listBox = null;
            switch (e.KeyCode)
            {
            case Keys.Up:
                BackListboxSelectedIndex();
                break;
            case Keys.Down:
                NextListboxSelectedIndex();
                break;
            case Keys.Left:
                listBox = GetFocusList();
                if (listBox == null)
                {
                    return;
                }
                // Each Left or Right press starts a fresh anchor search: the count goes to 0 and
                // the start row is the current selection.
                this.locnMenuSelectedCount = 0;
                this.locnMenuSelectedIndex = listBox.SelectedIndex;
                AnchBackListboxSelectedIndex();
                break;
            case Keys.Right:
                listBox = GetFocusList();
                if (listBox == null)
                {
                    return;
                }
                this.locnMenuSelectedCount = 0;
                this.locnMenuSelectedIndex = listBox.SelectedIndex;
                AnchNextListboxSelectedIndex();
                break;
            case Keys.Return:
                // Return behaves like a double-click, which also re-runs SetControlSize after the
                // decision.
                listBox_DoubleClick(null, null);
                break;
            default:
                break;
            }
            if (this.listBoxFocus != null)
            {
                this.listBoxFocus.Focus();
                this.listBoxFocus = null;
            }
        }
        #endregion

        #region WebBrowserDocumentCompleted method
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // 文書読み込み完了時の処理
            webBrowserDocumentLoadedSet();

            // The saved zoom rate, when it is not the default, is applied only once, on the first
            // page. Its size string ("125%") is compared, not its style. After that the optical
            // zoom set through ExecWB stays on the control across navigations.
            if (!this.isLoadedZoom)
            {
                if (beltedexzoom.GetSizeString() != beltedexzoom.GetDefaultZoomString())
                {
                    webBrowserZoom(beltedexzoom.GetCurZoomRateInt());
                }
                this.isLoadedZoom = true; //初回ロードのみなのでfalseにしなくていいん
            }
        }

        /// <summary>
        /// リンク一覧メニューを設定する
        /// </summary>
        /// <param name="document"></param>
        private void getLinkMenuItem(HtmlDocument document)
        {
            // The return count is used to pad elementLink. For example, a Link menu with two
            // SubFunctions gives [null, null, link1, link2…], so list row 2 is the first page
            // link.
            int i = ListBoxInit(this.listBoxLink, GetMenuInfo(MenuInfo.FunctionId.Link));
            elementLink.Clear();
            for (int j = 0; j < i; j++)
            {
                elementLink.Add(null);
            }

            // LINK要素へのコード例
            int imgCount = 0;
            // Links are listed in document order. Each one gets a name from a fallback chain:
            // inner text, first image's alt, inner HTML, then "<no name>".
            foreach (HtmlElement element in document.Links)
            {
                // リンクのテキスト
                string name = element.InnerText;
                // リンクのテキストが取得できない場合の処理
                if (name == null)
                {
                    // リンク内の画像のAlt属性の取得
                    HtmlElementCollection imgs = element.GetElementsByTagName("img");
                    // A link with no text and no image falls back to its inner HTML.
                    if (imgs.Count == 0)
                    {
                        // リンクのHTMLを取得
                        name = element.InnerHtml;
                        if (name == null || name == "")
                        {
                            name = "<no name>";
                        }
                    }
                    else
                    {
                        // A linked image with no alt gets a running number counted only among such
                        // images; the third one becomes "<IMG 3>".
                        name = imgs[0].GetAttribute("alt");
                        if (name == null || name == "")
                        {
                            imgCount++;
                            name = "<IMG " + imgCount + ">";
                        }
                    }
                }
                // ListBoxにテキストを登録
                this.listBoxLink.Items.Add(name);
                // Added at the same moment as the list item, so the list and the element list stay
                // aligned.
                elementLink.Add(element);
            }
        }

        /// <summary>
        /// 終了後からの入力データをPeteに書込む
        /// </summary>
        /// <returns></returns>
        private void inputEndDataPelranixExchange(HtmlDocument document)
        {
            // A Left of 0 means the menu column is hidden, as set by text input or the scan
            // choice. A load in that state resumes the other side with the end-of-input macro,
            // adding URL learning when the flag is set.
            if (webBrowser1.Left == 0)
            {
                // ブラウザ再開/ブラウザ画面が見えている
                if (this.doWriteUrlStudyFlag)
                {
                    // URL学習
                    this.browserToPelranix.RestartBrowserUrlStudy(this.macroAtInputEndString, CfgFile.NOCHANGE, new UrlInfo(document.Title, document.Url.ToString()), new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
                    // Cleared after one report, so only the load caused by the chosen navigation
                    // is learned.
                    this.doWriteUrlStudyFlag = false;
                }
                else
                {
                    // URL学習しない
                    this.browserToPelranix.RestartBrowser(this.macroAtInputEndString, CfgFile.NOCHANGE, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
                }
                return;
            }

            // With the menu column showing, only URL learning is sent, and only for navigations
            // that set the flag.
            if (this.doWriteUrlStudyFlag)
            {
                // URL学習/ブラウザ画面が見えていない
                this.browserToPelranix.UrlStudy(new UrlInfo(document.Title, document.Url.ToString()), new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
                this.doWriteUrlStudyFlag = false;
            }
        }
        #endregion

        /// <summary>
        /// BodyのスタイルをFontSizeに設定する
        /// </summary>
        /// <param name="document"></param>
        private void setBodyStyleFontSize(HtmlDocument document)
        {
            // When the font-size choice is not temporary, it is forced onto every loaded page.
            // Otherwise the page's own style is read back into beltedexfontsize.
            if (!beltedexfontsize.ConfigTemporary)
            {
                if (document.Body.Style != null)
                {
                    // Whole strings are compared. A body style equal to the font-size style is
                    // left alone, and any other style gets the font-size style appended after it.
                    if (document.Body.Style != beltedexfontsize.GetStyleString()) //bodyのスタイルが混在するとエラー
                    {
                        document.Body.Style = document.Body.Style + beltedexfontsize.GetStyleString();
                    }
                }
                else
                {
                    // A body with no style attribute receives the font-size style alone.
                    document.Body.Style = beltedexfontsize.GetStyleString();
                }
            }
            else
            {
                // 各ページに固有のスタイルを探して一時保存
                beltedexfontsize.SetFontSizeTypeByStyle(document.Body.Style);
            }
        }

        /// <summary>
        /// BodyのスタイルをZoomRateに設定する
        /// </summary>
        /// <param name="document"></param>
        private void setBodyStyleZoom(HtmlDocument document)
        {
            // Same pattern as setBodyStyleFontSize, but the zoom style is appended only when the
            // body style does not already contain it.
            if (!beltedexzoom.ConfigTemporary)
            {
                string sf = beltedexzoom.GetStyleString();
                if (document.Body.Style != null)
                {
                    // Bodyのスタイルのzoomスタイル変更
                    string style = document.Body.Style;
                    // Containment test, so an existing zoom string anywhere in the style keeps the
                    // style unchanged.
                    int i0 = style.IndexOf(sf);
                    if (i0 == -1)
                    {
                        document.Body.Style = document.Body.Style + sf;
                    }
                }
                else
                {
                    document.Body.Style = sf;
                }
            }
            else
            {
                // 各ページに固有のスタイルを探して一時保存
                beltedexzoom.SetZoomTypeByStyle(document.Body.Style);
            }
        }

        #region Listbox method
        private void listBoxMenu_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listBoxSubMenu_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listBoxLink_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Cleared first, so placeholder rows and failed lookups leave the label empty.
            this.labelUrl.Text = "";
            int index = this.listBoxLink.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (elementLink.Count == 0 || index > elementLink.Count)
            {
                return;
            }
            // Leading SubFunction rows map to null entries and do nothing on highlight.
            if (elementLink[index] == null)
            {
                return;
            }

            try
            {
                // Element kinds used here and by webBrowser1_Resize: 1 link, 2 button, 3
                // select-type input, 4 text input. 0 means nothing chosen since the last load.
                this.selectDocumentElementType = 1;
                this.documentSelectedIndex = index;
                //LINK要素へのコード例
                HtmlElement element = elementLink[index];
                // Focusing a link can scroll the page. scroll_flg stops Window_Scroll from moving
                // the cursor with the previous element's offsets; webBrowserCurWin then recomputes
                // everything.
                this.scroll_flg = false;
                element.Focus();
                this.scroll_flg = true;
                webBrowserCurWin(element);
                // Shows the chosen element's markup in the debug label.
                this.labelUrl.Text = element.OuterHtml;
            }
            catch (NotSupportedException)
            {
                // Element kinds that reject Focus are ignored without logging; other failures are
                // logged and the selection is kept.
                return;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        public void Window_Scroll(object sender, HtmlElementEventArgs e)
        {
            // Skipped while a link is being focused, before any element is chosen, and before a
            // document exists.
            if (!scroll_flg) return;
              if (this.webBrowser1.Document == null || this.selectDocumentElementType == 0)
              {
                  return;
              }
              if (this.petecur.Created)
              {
                  HtmlElementCollection hc = this.webBrowser1.Document.GetElementsByTagName("html");
                  // Only the page origin is recomputed on scroll. The element offset and size keep
                  // the values from webBrowserCurWin, because scrolling does not change them.
                  double dZoomRate = beltedexzoom.GetCurRateDouble();

                  pelranixScrX = GetScrXPosition(hc, dZoomRate);
                  pelranixScrY = GetScrYPosition(hc, dZoomRate);

                  // All values are screen pixels. Element position is the page origin
                  // (pelranixScr) plus the element offset (pelranixCur). For example, with the
                  // form top at 100, the browser top at 19, an element at y=50 in a page scrolled
                  // down 300, the element lands above the form and is hidden.
                  if (this.Top + this.webBrowser1.Top > this.pelranixCurY + this.pelranixScrY || this.Left + this.webBrowser1.Left > this.pelranixCurX + this.pelranixScrX
                      || this.Bottom < this.pelranixCurY + this.pelranixScrY + this.pelranixCurH || this.Right < this.pelranixCurX + this.pelranixScrX + this.pelranixCurW)
                  {
                      // Any part of the element outside the form hides the cursor instead of
                      // drawing it over other windows.
                      this.petecur.MoveCurWinClear();
                  }
                  else
                  {
                      // Drawn at page origin plus element offset, with the stored width and
                      // height.
                      this.petecur.MoveCurWin(this.pelranixCurX + this.pelranixScrX, this.pelranixCurY + this.pelranixScrY, this.pelranixCurW, this.pelranixCurH);
                  }
              }
            
        }

        public void BelteDexMainForm_Move(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Sums OffsetRectangle.Left up the offset-parent chain. The last element, which has no
        /// offset parent, adds nothing, and an element with no offset parent returns 0. For
        /// example, offsets 10 and 30 at zoom 1.25 give (int)(40 × 1.25) = 50.
        /// </summary>
        public static int findPosX(HtmlElement obj, double dZoomRate)
        {
            int curleft = 0;
            if (obj.OffsetParent != null)
            {
                while (obj.OffsetParent != null)
                {
                    curleft += obj.OffsetRectangle.Left;
                    obj = obj.OffsetParent;
                }
            }
            return (int)(curleft * dZoomRate);
        }

        /// <summary>
        /// Vertical twin of findPosX. Offsets 20 and 100 at zoom 1.5 give 180.
        /// </summary>
        public static int findPosY(HtmlElement obj, double dZoomRate)
        {
            int curtop = 0;
            if (obj.OffsetParent != null)
            {
                while (obj.OffsetParent != null)
                {
                    curtop += obj.OffsetRectangle.Top;
                    obj = obj.OffsetParent;
                }
            }
            return (int)(curtop * dZoomRate);
        }

        private void listBoxButton_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.labelUrl.Text = "";
            int index = this.listBoxButton.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            if (elementButton.Count == 0 || index > elementButton.Count)
            {
                return;
            }
            if (elementButton[index] == null)
            {
                return;
            }

            try
            {
                // Kind 2: the cursor and the resize handler take the element from elementButton.
                this.selectDocumentElementType = 2;
                this.documentSelectedIndex = index;
                HtmlElement element = elementButton[index];
                element.Focus();
                webBrowserCurWin(element);
                this.labelUrl.Text = element.OuterHtml;
            }
            catch (NotSupportedException)
            {
                return;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        private void listBoxSelect_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.labelUrl.Text = "";
            int index = this.listBoxSelect.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (elementSelect.Count == 0 || index > elementSelect.Count)
            {
                return;
            }
            if (elementSelect[index] == null)
            {
                return;
            }

            try
            {
                // Kind 3 covers radio buttons, checkboxes and select elements alike.
                this.selectDocumentElementType = 3;
                this.documentSelectedIndex = index;
                HtmlElement element = elementSelect[index];
                element.Focus();
                webBrowserCurWin(element);
                this.labelUrl.Text = element.OuterHtml;
            }
            catch (NotSupportedException)
            {
                return;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        private void listBoxSelectOption_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Highlighting an option writes the selected attribute straight into the page, so the
            // page's select follows the scan before any decision is made.
            this.labelUrl.Text = "";
            int index = this.listBoxSelectOption.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            if (selectOptionList.Count == 0 || index > selectOptionList.Count)
            {
                return;
            }

            object o = selectOptionList[index];
            // Only multiple selects need the earlier highlight undone. In a single select, marking
            // a new option replaces the old one.
            if (saveSelectTag.GetAttribute("multiple").Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                if (selectOptionIndex >= 0 && selectOptionIndex <= selectOptionList.Count && selectOptionList[selectOptionIndex] is HtmlElement)
                {
                    HtmlElement oldOption = (HtmlElement)selectOptionList[selectOptionIndex];
                    // The earlier option goes back to its recorded state: "false" clears the
                    // attribute with an empty string, and any other status sets it to "true".
                    string selected = selectOptionStatus[selectOptionIndex] == "false" ? "" : "true";
                    oldOption.SetAttribute("selected", selected);
                }
            }
            if (o is HtmlElement)
            {
                HtmlElement element = (HtmlElement)o;
                element.SetAttribute("selected", "true");
                this.labelUrl.Text = element.OuterHtml;
                // Remembered so the next highlight can restore this option.
                selectOptionIndex = index;
            }
            else if (o is MenuInfo.SubFunction)
            {
                // Moving onto a return row forgets the last option, so nothing is restored from
                // it.
                selectOptionIndex = -1;
            }
        }

        private void listBoxText_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.labelUrl.Text = "";
            int index = this.listBoxText.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            if (elementText.Count == 0 || index > elementText.Count)
            {
                return;
            }
            if (elementText[index] == null)
            {
                return;
            }

            try
            {
                // Kind 4 covers text, password and textarea entries.
                this.selectDocumentElementType = 4;
                this.documentSelectedIndex = index;
                HtmlElement element = elementText[index];
                element.Focus();
                webBrowserCurWin(element);
                this.labelUrl.Text = element.OuterHtml;
            }
            catch (NotSupportedException)
            {
                return;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        private void listBoxFavorites_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.labelUrl.Text = "";
            int index = this.listBoxFavorites.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (favoritesList.Count == 0 || index > favoritesList.Count)
            {
                return;
            }

            // Favorites rows mix types. A URL shows its address, a folder its full path, and
            // command rows show nothing.
            object o = favoritesList[index];
            if (o is UrlInfo)
            {
                this.labelUrl.Text = ((UrlInfo)o).Url;
                return;
            }
            if (o is DirectoryInfo)
            {
                this.labelUrl.Text = ((DirectoryInfo)o).FullName;
            }
        }

        private void listBoxFavoritesAddFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.labelUrl.Text = "";
            int index = this.listBoxFavoritesAddFile.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (favoritesList.Count == 0 || index > favoritesList.Count)
            {
                return;
            }

            // This list holds only folders besides the command rows, so only a path can be shown.
            object o = favoritesList[index];
            if (o is DirectoryInfo)
            {
                this.labelUrl.Text = ((DirectoryInfo)o).FullName;
            }
        }

        private void listBoxPredict_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.labelUrl.Text = "";
            int index = this.listBoxPredict.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            if (urlCandidateList.Count == 0 || index > urlCandidateList.Count)
            {
                return;
            }
            // Placeholder rows for the leading commands are null and show nothing.
            if (urlCandidateList[index] == null)
            {
                return;
            }
            string urlCandidate = urlCandidateList[index].Url;
            this.labelUrl.Text = urlCandidate;
        }

        private void listBoxBrowserFontSize_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listBoxBrowserZoom_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listBoxEncode_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listBoxTaskChange_SelectedIndexChanged(object sender, EventArgs e)
        {
        }

        private void listBoxFavoritesDelFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.labelUrl.Text = "";
            int index = this.listBoxFavoritesDelFile.SelectedIndex;
            if (index < 0)
            {
                return;
            }
            if (favoritesList.Count == 0 || index > favoritesList.Count)
            {
                return;
            }

            object o = favoritesList[index];
            // Same preview as listBoxFavorites: a URL for a favorite, a full path for a folder.
            if (o is UrlInfo)
            {
                this.labelUrl.Text = ((UrlInfo)o).Url;
                return;
            }
            if (o is DirectoryInfo)
            {
                this.labelUrl.Text = ((DirectoryInfo)o).FullName;
            }
        }
#endregion

        private void listBox_DoubleClick(object sender, EventArgs e)
        {
            // SetControlSize follows because a decision may move the browser's Left between 0 and
            // 271.
            Decision();
            SetControlSize();
        }

        #region Event method
        private void btnScanStart_Click(object sender, EventArgs e)
        {
            ScanStart();
        }

        private void btnScanStop_Click(object sender, EventArgs e)
        {
            ScanStop();
        }

        /// <summary>
        /// URL移動ボタンイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUrl_Click(object sender, EventArgs e)
        {
            // A URL typed here does not set doWriteUrlStudyFlag, so the loaded page is not
            // reported for URL learning.
            SetBrowserUrl(this.textUrl.Text);
        }

        private void btnGoTopMenu_Click(object sender, EventArgs e)
        {
            GoTopMenu();
        }

        private void btnDecision_Click(object sender, EventArgs e)
        {
            Decision();
        }

        /// <summary>
        /// スキャン速度を設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnScanSpeed_Click(object sender, EventArgs e)
        {
            int inscanSpeed = 0;
            try
            {
                // Convert.ToInt32 throws for empty or non-numeric text. The error is logged and
                // the setting is left unchanged.
                inscanSpeed = Convert.ToInt32(this.textScanSpeed.Text);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return;
            }

            // The text box works in 100 ms units (the panel label reads "100 ms"), and
            // DEFAULT_URLCANDIDATE_COUNT, 100, is the multiplier. "6" becomes a 600 ms interval.
            SetScanSpeed(inscanSpeed * DEFAULT_URLCANDIDATE_COUNT);
        }

        /// <summary>
        /// 繰り返し回数を設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTimerSameGroup_Click(object sender, EventArgs e)
        {
            int inscanTimerSameGroup = 0;
            try
            {
                // Taken as a plain count with no scaling.
                inscanTimerSameGroup = Convert.ToInt32(this.textTimerSameGroup.Text);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return;
            }

            SetScanTimerSameGroup(inscanTimerSameGroup);
        }

        /// <summary>
        /// 停止時間設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnTimerWait_Click(object sender, EventArgs e)
        {
            int inscanTimerWait = 0;
            try
            {
                inscanTimerWait = Convert.ToInt32(this.textTimerWait.Text);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return;
            }

            // Same 100 ms unit as scan speed: "20" becomes a 2000 ms pause.
            SetScanTimerWait(inscanTimerWait * DEFAULT_URLCANDIDATE_COUNT);
        }

        /// <summary>
        /// フォントサイズの設定
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnFontSize_Click(object sender, EventArgs e)
        {
            float inFontSize = 0;
            try
            {
                // Convert.ToSingle parses with the current culture's decimal separator.
                inFontSize = Convert.ToSingle(this.textFontSize.Text);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return;
            }

            SetFontSize(inFontSize);
        }

        private void btnBold_Click(object sender, EventArgs e)
        {
            // Flips the stored flag. SetBold keeps the size currently on listBoxMenu.
            SetBold(!bold);
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            BackListboxSelectedIndex();
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            NextListboxSelectedIndex();
        }

        private void btnStartBrowser_Click(object sender, EventArgs e)
        {
            // The chosen keyboard file goes out with a start notice. The first item is the empty
            // DEFAULT entry.
            string cfgFile = cmbKeyboard.SelectedItem.ToString();
            this.browserToPelranix.StartBrowser(cfgFile, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
        }

        private void btnEndBrowser_Click(object sender, EventArgs e)
        {
            // ブラウザ終了通知
            string cfgFile = cmbKeyboard.SelectedItem.ToString();
            this.browserToPelranix.EndBrowser(cfgFile);
        }

        private void btnCfgChange_Click(object sender, EventArgs e)
        {
            // キーボード変更指示
            string cfgFile = "";
            // With nothing selected, an empty keyboard name is sent.
            if (this.cmbKeyboard.SelectedIndex >= 0)
            {
                cfgFile = this.cmbKeyboard.SelectedItem.ToString();
            }
            this.browserToPelranix.KeyboardDisplay(cfgFile, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
        }

        /// <summary>
        /// スキャン
        /// </summary>
        private void timerScan_Tick(object sender, EventArgs e)
        {
            // Form.ActiveForm is null while another application is in front, so scanning only
            // advances while this form is the active window.
            if (Form.ActiveForm != this)
            {
                return;
            }

            // GetFocusList returns null when the browser is full width and every list is hidden,
            // which halts scanning until a list is shown again.
            ListBox listbox = GetFocusList();
            if (listbox == null)
            {
                return;
            }

            // After scanTimerSameGroup wraps, the selection rests. For example, with a 600 ms
            // interval, 3 passes and 5 rows starting at row 0, the 15th tick wraps for the third
            // time and the 16th tick sleeps 2000 ms.
            if (scanCount >= scanTimerSameGroup)
            {
                scanCount = 0;
                timerScan.Stop();
                // Thread.Sleep runs on the UI thread, so the form does not respond for
                // scanTimerWait milliseconds. Stopping the timer first keeps ticks from queuing
                // during the sleep.
                System.Threading.Thread.Sleep(scanTimerWait);
                timerScan.Start();
                return;
            }
            

            // Wraps from the last row back to row 0; only wraps are counted.
            if (listbox.Items.Count == listbox.SelectedIndex + 1)
            {
                listbox.SelectedIndex = 0;
                if (IsMenuSeparator(listbox, listbox.SelectedIndex))
                {
                    // Landing on a separator runs another tick at once, so separators are never
                    // shown as the scanned row. IsMenuSeparator is true only in the two menu
                    // lists.
                    timerScan_Tick(null, null);
                }
                scanCount++;
            }
            else
            {
                listbox.SelectedIndex++;
                if (IsMenuSeparator(listbox, listbox.SelectedIndex))
                {
                    timerScan_Tick(null, null);
                }
            }
        }
        #endregion

        /// <summary>
        /// スキャン開始
        /// </summary>
        private void ScanStart()
        {
            // A zero speed means scanning is disabled, and the start request is ignored.
            if (this.scanSpeed == 0)
            {
                return;
            }
            timerScan.Start();
        }

        /// <summary>
        /// スキャン停止
        /// </summary>
        private void ScanStop()
        {
            timerScan.Stop();
        }

        /// <summary>
        /// スキャン速度の設定。現在選択しているリストボックスの選択位置を動かす間隔
        /// </summary>
        /// <param name="scanSpeed"></param>
        private void SetScanSpeed(int scanSpeed)
        {
            // Negative values are logged and rejected, keeping the previous speed.
            if (scanSpeed < 0)
            {
                log.Warn("スキャン速度の値が不正です。" + scanSpeed.ToString());
                return;
            }

            this.scanSpeed = scanSpeed;

            // Zero stops the timer without touching Interval, because a Windows Forms timer
            // rejects an interval of 0.
            if (this.scanSpeed == 0)
            {
                timerScan.Stop();
            }
            else
            {
                timerScan.Interval = scanSpeed;
            }

            // Shown in 100 ms units with integer division: 650 ms displays as "6".
            this.textScanSpeed.Text = (scanSpeed / DEFAULT_URLCANDIDATE_COUNT).ToString();
        }

        /// <summary>
        /// 繰り返し回数の設定
        /// </summary>
        /// <param name="scanTimerSameGroup"></param>
        private void SetScanTimerSameGroup(int scanTimerSameGroup)
        {
            // No check is made. With 0, scanCount is always at least the limit, so every tick
            // takes the pause branch and the selection never moves.
            this.scanTimerSameGroup = scanTimerSameGroup;
            this.textTimerSameGroup.Text = scanTimerSameGroup.ToString();
        }

        /// <summary>
        /// 停止時間の設定
        /// </summary>
        /// <param name="scanTimerWait"></param>
        private void SetScanTimerWait(int scanTimerWait)
        {
            // Displayed in 100 ms units: 2000 shows as "20".
            this.scanTimerWait = scanTimerWait;
            this.textTimerWait.Text = (scanTimerWait / DEFAULT_URLCANDIDATE_COUNT).ToString();
        }

        /// <summary>
        /// リストボックスのインデックスを上に変更する
        /// </summary>
        private void BackListboxSelectedIndex()
        {
            ListBox listBox = GetFocusList();
            if (listBox == null)
            {
                return;
            }

            // From row 0 the selection wraps to the last row; otherwise it steps up one.
            if (listBox.SelectedIndex == 0)
            {
                listBox.SelectedIndex = (listBox.Items.Count - 1);
                if (IsMenuSeparator(listBox, listBox.SelectedIndex))
                {
                    // Recursion repeats the step until the selection lands on a row that is not a
                    // separator.
                    BackListboxSelectedIndex();
                }
            }
            else
            {
                listBox.SelectedIndex--;
                if (IsMenuSeparator(listBox, listBox.SelectedIndex))
                {
                    BackListboxSelectedIndex();
                }
            }
        }

        private void AnchBackListboxSelectedIndex()
        {
            ListBox listBox = GetFocusList();
            if (listBox == null)
            {
                return;
            }

            // Outside the two menu lists, the search runs only when the first entry of
            // currentFuncList is not a MenuInfo.
            if (listBox != listBoxMenu && listBox != listBoxSubMenu)
            {
                object o = currentFuncList[0];
                if (o is MenuInfo)
                {
                    return;
                }
            }

            // The count reaches 2 when the search comes back to its start row a second time. This
            // call then restores the start row, so a list without ATab rows ends where it began.
            if (this.locnMenuSelectedCount > 1)
            {
                listBox.SelectedIndex = this.locnMenuSelectedIndex;
                return;
            }
            // Example, four rows with no anchors and start row 2: calls visit 2 (count 1), 1, 0,
            // 3, 2 (count 2), then the next call puts the selection back on 2.
            if (this.locnMenuSelectedIndex == listBox.SelectedIndex)
            {
                this.locnMenuSelectedCount++;
            }
            
            if (listBox.SelectedIndex == 0)
            {
                listBox.SelectedIndex = (listBox.Items.Count - 1);
                // Keeps stepping backwards until IsMenuAnchor finds an ATab row.
                if (!IsMenuAnchor(listBox, listBox.SelectedIndex))
                {
                   AnchBackListboxSelectedIndex();
                }
            }
            else
            {
                listBox.SelectedIndex--;
                if (!IsMenuAnchor(listBox, listBox.SelectedIndex))
                {
                   AnchBackListboxSelectedIndex();
                }
            }
        }

        /// <summary>
        /// リストボックスのインデックスを下に変更する
        /// </summary>
        private void NextListboxSelectedIndex()
        {
            ListBox listBox = GetFocusList();
            if (listBox == null)
            {
                return;
            }

            // From the last row the selection wraps to row 0; otherwise it steps down one,
            // skipping separators through recursion.
            if (listBox.Items.Count == listBox.SelectedIndex + 1)
            {
                listBox.SelectedIndex = 0;
                if (IsMenuSeparator(listBox, listBox.SelectedIndex))
                {
                    NextListboxSelectedIndex();
                }
            }
            else
            {
                listBox.SelectedIndex++;
                if (IsMenuSeparator(listBox, listBox.SelectedIndex))
                {
                    NextListboxSelectedIndex();
                }
            }
        }

        private void AnchNextListboxSelectedIndex()
        {
            ListBox listBox = GetFocusList();
            if (listBox == null)
            {
                return;
            }

            // Mirror of AnchBackListboxSelectedIndex, searching downwards for the next ATab row
            // with the same two-pass stop.
            if (listBox != listBoxMenu && listBox != listBoxSubMenu)
            {
                object o = currentFuncList[0];
                if (o is MenuInfo)
                {
                    return;
                }
            }

            if (this.locnMenuSelectedCount > 1)
            {
                listBox.SelectedIndex = this.locnMenuSelectedIndex;
                return;
            }
            if (this.locnMenuSelectedIndex == listBox.SelectedIndex)
            {
                this.locnMenuSelectedCount++;
            }
            // Wraps from the last row to row 0, then keeps moving until an anchored row is
            // reached.
            if (listBox.Items.Count == listBox.SelectedIndex + 1)
            {
                listBox.SelectedIndex = 0;
                if (!IsMenuAnchor(listBox, listBox.SelectedIndex))
                {
                    AnchNextListboxSelectedIndex();
                }
            }
            else
            {
                listBox.SelectedIndex++;
                if (!IsMenuAnchor(listBox, listBox.SelectedIndex))
                {
                    AnchNextListboxSelectedIndex();
                }
            }
        }

        /// <summary>
        /// 決定する
        /// </summary>
        private void Decision()
        {
            // なに決定する
            if (this.listBoxMenu.Visible)
            {
                // Decision checks the list boxes in the same order as GetFocusList, so the list
                // moved by scanning or keys is the one acted on.
                DecisionMenu();
            }
            else if (this.listBoxSubMenu.Visible)
            {
                DecisionSubMenu();
            }
            else if (this.listBoxLink.Visible)
            {
                DecisionLink();
            }
            else if (this.listBoxButton.Visible)
            {
                DecisionButton();
            }
            else if (this.listBoxSelect.Visible)
            {
                DecisionSelect();
            }
            else if (this.listBoxSelectOption.Visible)
            {
                DecisionSelectOption();
            }
            else if (this.listBoxText.Visible)
            {
                DecisionTextInput();
            }
            else if (this.listBoxPredict.Visible)
            {
                DecisionPredict();
            }
            else if (this.listBoxFavorites.Visible)
            {
                DecisionFavorites();
            }
            else if (this.listBoxFavoritesAddFile.Visible)
            {
                DecisionFavoritesAddFile();
            }
            else if (this.listBoxBrowserFontSize.Visible)
            {
                DecisionBrowserFontSize();
            }
            else if (this.listBoxBrowserZoom.Visible)
            {
                DecisionBrowserZoom();
            }
            else if (this.listBoxEncode.Visible)
            {
                DecisionEncode();
            }
            else if (this.listBoxTaskChange.Visible)
            {
                DecisionTaskChange();
            }
            else if (this.listBoxFavoritesDelFile.Visible)
            {
                DecisionFavoritesDelFile();
            }
            // Any decision restarts the scan group, so the pause comes only after
            // scanTimerSameGroup fresh wraps.
            scanCount = 0;
        }

        /// <summary>
        /// トップメニューの決定
        /// </summary>
        private void DecisionMenu()
        {
            List<object> files = null;
            int index = this.listBoxMenu.SelectedIndex;
            if (index < 0 || topFuncList.Count == 0)
            {
                return;
            }
            // topFuncList runs parallel to listBoxMenu, so the selected row maps straight to its
            // MenuInfo.
            MenuInfo menuInfo = (MenuInfo)topFuncList[index];

            switch (menuInfo.Func)
            {
            case MenuInfo.FunctionId.SubMenu:
                this.currentMenu = menuInfo;
                // currentFuncList now follows the submenu, so separator and anchor checks read the
                // submenu's entries.
                this.currentFuncList = SetListBoxSubMenu(menuInfo);
                this.listBoxMenu.Visible = false;
                this.listBoxSubMenu.Visible = true;
                break;
            case MenuInfo.FunctionId.Link:
                this.currentMenu = menuInfo;
                this.listBoxMenu.Visible = false;
                this.listBoxLink.Visible = true;
                break;
            case MenuInfo.FunctionId.Button:
                this.currentMenu = menuInfo;
                this.listBoxMenu.Visible = false;
                this.listBoxButton.Visible = true;
                break;
            case MenuInfo.FunctionId.Select:
                this.currentMenu = menuInfo;
                this.listBoxMenu.Visible = false;
                this.listBoxSelect.Visible = true;
                break;
            case MenuInfo.FunctionId.Text:
                this.currentMenu = menuInfo;
                this.listBoxMenu.Visible = false;
                this.listBoxText.Visible = true;
                break;
            case MenuInfo.FunctionId.BrowserTaskChange:
                this.currentMenu = menuInfo;
                // The process list is rebuilt each time the list opens.
                SetTaskCandidateList();
                this.listBoxMenu.Visible = false;
                this.listBoxTaskChange.Visible = true;
                break;
            case MenuInfo.FunctionId.UrlCandidates:
                this.currentMenu = menuInfo;
                // The list first shows only the command rows. The reply to the request below
                // arrives in CallbackResponseUrlCandidates, which refills the list on the UI
                // thread.
                SetUrlCandidates(null);
                this.browserToPelranix.UrlCandidates(this.urlcandidateCount, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponseUrlCandidates));
                this.listBoxMenu.Visible = false;
                this.listBoxPredict.Visible = true;
                break;
            case MenuInfo.FunctionId.Favorites:
                this.currentMenu = menuInfo;
                // Every favorites view opens at the root folder.
                files = pelranixFavorites.GetRootFavorites();
                SetFavorites(files);
                this.listBoxMenu.Visible = false;
                this.listBoxFavorites.Visible = true;
                break;
            case MenuInfo.FunctionId.FavoritesEX:
                this.currentMenu = menuInfo;
                // SetListBoxSubMenu fills listBoxFavorites and sets currentFuncList;
                // SetFavoritesEX then rebuilds the same list together with favoritesList.
                this.currentFuncList = SetListBoxSubMenu(menuInfo);
                files = pelranixFavorites.GetRootFavorites();
                SetFavoritesEX(files, menuInfo.MenuInfoList);
                this.listBoxMenu.Visible = false;
                this.listBoxFavorites.Visible = true;
                break;
            case MenuInfo.FunctionId.FavoritesDelFile:
                this.currentMenu = menuInfo;
                files = pelranixFavorites.GetRootFavorites();
                SetFavoritesDel(files);
                this.listBoxMenu.Visible = false;
                this.listBoxFavoritesDelFile.Visible = true;
                break;
            case MenuInfo.FunctionId.BrowserBack:
            case MenuInfo.FunctionId.BrowserPageBack:
                // The menu stays as it is. The back navigation's DocumentCompleted rebuilds every
                // list and returns to the top menu.
                this.webBrowser1.GoBack();
                return;
            case MenuInfo.FunctionId.BrowserForward:
            case MenuInfo.FunctionId.BrowserPageForward:
                this.webBrowser1.GoForward();
                return;
            case MenuInfo.FunctionId.Exit:
                // Closes the form and then ends the process.
                BelteDexClose();
                return;
            case MenuInfo.FunctionId.BrowserFontSize:
                this.currentMenu = menuInfo;
                SetListBoxBrowserFontSize();
                this.listBoxMenu.Visible = false;
                this.listBoxBrowserFontSize.Visible = true;
                break;
            case MenuInfo.FunctionId.BrowserZoom:
                this.currentMenu = menuInfo;
                SetListBoxBrowserZoom();
                this.listBoxMenu.Visible = false;
                this.listBoxBrowserZoom.Visible = true;
                break;
            case MenuInfo.FunctionId.Encode:
                this.currentMenu = menuInfo;
                SetListBoxEncode();
                this.listBoxMenu.Visible = false;
                this.listBoxEncode.Visible = true;
                break;
            case MenuInfo.FunctionId.FavoritesAddFile:
                this.currentMenu = menuInfo;
                files = pelranixFavorites.GetRootFavorites();
                SetFavoritesAddFile(files);
                this.listBoxMenu.Visible = false;
                this.listBoxFavoritesAddFile.Visible = true;
                break;
            case MenuInfo.FunctionId.HomePage:
                // The home-page entry takes no action in the top menu.
                return;
            case MenuInfo.FunctionId.BrowserReNew:
                this.webBrowser1.Refresh();
                return;
            case MenuInfo.FunctionId.BrowserPageUp:
                // DocumentTitle being non-empty is the test for a loaded page. The scroll is
                // clamped at 0: ScrollTop 30 with a 50 px step scrolls to 0.
                if (this.webBrowser1.DocumentTitle != "")
                {
                    HtmlElementCollection h = this.webBrowser1.Document.GetElementsByTagName("html");
                    if (h[0].ScrollTop - scrollWideVertical < 0)
                    {
                        webBrowser1.Document.Window.ScrollTo(h[0].ScrollLeft, 0);
                    }
                    else
                    {
                        webBrowser1.Document.Window.ScrollTo(h[0].ScrollLeft, h[0].ScrollTop - scrollWideVertical);
                    }
                }
                GoTopMenu();
                return;
            case MenuInfo.FunctionId.BrowserPageDown:
                if (this.webBrowser1.DocumentTitle != "")
                {
                    HtmlElementCollection h = this.webBrowser1.Document.GetElementsByTagName("html");
                    // No upper clamp; the browser limits the scroll to the page height.
                    webBrowser1.Document.Window.ScrollTo(h[0].ScrollLeft, h[0].ScrollTop + scrollWideVertical);
                }
                GoTopMenu();
                return;
            case MenuInfo.FunctionId.CopyURL:
                if (this.webBrowser1.DocumentTitle != "")
                {
                    Clipboard.Clear();
                    // Copies the page URL and keeps it on the clipboard after exit (copy = true),
                    // retrying up to 100 times at 10 ms intervals if the clipboard is busy.
                    Clipboard.SetDataObject(webBrowser1.Url.AbsoluteUri, true, 100, 10);
                }
                GoTopMenu();
                return;
            case MenuInfo.FunctionId.BrowserPageLeft:
                if (this.webBrowser1.DocumentTitle != "")
                {
                    HtmlElementCollection h = this.webBrowser1.Document.GetElementsByTagName("html");
                    // Horizontal counterpart of page up: ScrollLeft 20 with a 50 px step scrolls
                    // to 0.
                    if (h[0].ScrollLeft - scrollWideHorizontal < 0)
                    {
                        webBrowser1.Document.Window.ScrollTo(0, h[0].ScrollTop);
                    }
                    else
                    {
                        webBrowser1.Document.Window.ScrollTo(h[0].ScrollLeft - scrollWideHorizontal, h[0].ScrollTop);
                    }
                }
                GoTopMenu();
                return;
            case MenuInfo.FunctionId.BrowserPageRight:
                if (this.webBrowser1.DocumentTitle != "")
                {
                    HtmlElementCollection h = this.webBrowser1.Document.GetElementsByTagName("html");
                    webBrowser1.Document.Window.ScrollTo(h[0].ScrollLeft + scrollWideHorizontal, h[0].ScrollTop);
                }
                GoTopMenu();
                return;
            case MenuInfo.FunctionId.PelranixScan:
                this.currentMenu = menuInfo;
                // Both lists are hidden and the browser takes the full width. GetFocusList then
                // returns null, so scanning and list keys stop while the other side is in control.
                this.listBoxMenu.Visible = false;
                this.listBoxText.Visible = false;
                this.webBrowser1.Left = 0;
                this.urlLabel.Left = 0;
                SetControlSize();
                // Suspends with the keyboard left unchanged and no macro. The next page load, seen
                // at Left 0, sends the restart.
                this.browserToPelranix.SuspendBrowser(CfgFile.NOCHANGE, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
                return;
            case MenuInfo.FunctionId.PrintPage:
                this.webBrowser1.Print();
                return;
            case MenuInfo.FunctionId.MaximumSize:
                // The window-size choices leave the menu in place.
                this.WindowState = FormWindowState.Maximized;
                return;
            case MenuInfo.FunctionId.NomalSize:
                this.WindowState = FormWindowState.Normal;
                return;
            case MenuInfo.FunctionId.BrowserHomePage:
                if (this.webBrowser1.Document == null)
                {
                    return;
                }
                // The current page address is written to the config as the home page, which
                // LoadConfig reads at the next start.
                beltedexfontsize.ExchangeConfigValue("InitParam.HomePage", this.webBrowser1.Document.Url.ToString());
                return;
            default:
                return;
            }

            // Reached only by the cases that open another list. That list's row 0 is selected and
            // stored for focusing.
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// サブメニューの決定
        /// </summary>
        private void DecisionSubMenu()
        {
            List<object> files = null;
            int index = this.listBoxSubMenu.SelectedIndex;
            // An empty list or no selection returns to the top menu instead of acting.
            if (index < 0 || this.currentFuncList.Count == 0)
            {
                GoTopMenu();
                return;
            }

            object o = currentFuncList[index];
            if (o is MenuInfo.SubFunction)
            {
                // Of the SubFunction rows, only MenuReturn acts in a submenu; every other one is
                // ignored.
                MenuInfo.SubFunction subFunc = (MenuInfo.SubFunction)o;
                if (subFunc.Func == MenuInfo.SubFunctionId.MenuReturn)
                {
                    GoTopMenu();
                }
                return;
            }
            else
            {
                // Rows that are not SubFunctions are MenuInfo entries, handled like the top menu
                // but hiding listBoxSubMenu.
                MenuInfo subMenu = (MenuInfo)o;
                switch (subMenu.Func)
                {
                case MenuInfo.FunctionId.BrowserFontSize:
                    this.currentMenu = subMenu;
                    SetListBoxBrowserFontSize();
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxBrowserFontSize.Visible = true;
                    break;
                case MenuInfo.FunctionId.BrowserZoom:
                    this.currentMenu = subMenu;
                    SetListBoxBrowserZoom();
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxBrowserZoom.Visible = true;
                    break;
                case MenuInfo.FunctionId.Encode:
                    this.currentMenu = subMenu;
                    SetListBoxEncode();
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxEncode.Visible = true;
                    break;
                case MenuInfo.FunctionId.FavoritesAddFile:
                    this.currentMenu = subMenu;
                    files = pelranixFavorites.GetRootFavorites();
                    SetFavoritesAddFile(files);
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxFavoritesAddFile.Visible = true;
                    break;
                case MenuInfo.FunctionId.Link:
                    this.currentMenu = subMenu;
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxLink.Visible = true;
                    break;
                case MenuInfo.FunctionId.Button:
                    this.currentMenu = subMenu;
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxButton.Visible = true;
                    break;
                case MenuInfo.FunctionId.Select:
                    this.currentMenu = subMenu;
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxSelect.Visible = true;
                    break;
                case MenuInfo.FunctionId.Text:
                    this.currentMenu = subMenu;
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxText.Visible = true;
                    break;
                case MenuInfo.FunctionId.BrowserTaskChange:
                    this.currentMenu = subMenu;
                    SetTaskCandidateList();
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxTaskChange.Visible = true;
                    break;
                case MenuInfo.FunctionId.UrlCandidates:
                    this.currentMenu = subMenu;
                    SetUrlCandidates(null);
                    this.browserToPelranix.UrlCandidates(this.urlcandidateCount, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponseUrlCandidates));
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxPredict.Visible = true;
                    break;
                case MenuInfo.FunctionId.Favorites:
                    this.currentMenu = subMenu;
                    files = pelranixFavorites.GetRootFavorites();
                    SetFavorites(files);
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxFavorites.Visible = true;
                    break;
                case MenuInfo.FunctionId.FavoritesEX:
                    this.currentMenu = subMenu;
                    files = pelranixFavorites.GetRootFavorites();
                    SetFavoritesEX(files, subMenu.MenuInfoList);
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxFavorites.Visible = true;
                    break;
                case MenuInfo.FunctionId.FavoritesDelFile:
                    this.currentMenu = subMenu;
                    files = pelranixFavorites.GetRootFavorites();
                    SetFavoritesDel(files);
                    this.listBoxSubMenu.Visible = false;
                    this.listBoxFavoritesDelFile.Visible = true;
                    break;
                case MenuInfo.FunctionId.BrowserBack:
                case MenuInfo.FunctionId.BrowserPageBack:
                    this.webBrowser1.GoBack();
                    return;
                case MenuInfo.FunctionId.BrowserForward:
                case MenuInfo.FunctionId.BrowserPageForward:
                    this.webBrowser1.GoForward();
                    return;
                case MenuInfo.FunctionId.Exit:
                    BelteDexClose();
                    return;
                case MenuInfo.FunctionId.BrowserHomePage:
                    if (this.webBrowser1.Document == null)
                    {
                        return;
                    }
                    beltedexfontsize.ExchangeConfigValue("InitParam.HomePage", this.webBrowser1.Document.Url.ToString());
                    // Unlike the top-menu case, saving the home page here also returns to the top
                    // menu.
                    GoTopMenu();
                    return;
                default:
                    break;
                }
            }

            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// リンク一覧選択の決定
        /// </summary>
        private void DecisionLink()
        {
            int index = this.listBoxLink.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }
            // No page or no built list returns to the top menu instead of clicking.
            if (this.document == null || elementLink.Count == 0 || index > elementLink.Count)
            {
                GoTopMenu();
                return;
            }

            // SubFunctions lead every element list, so a SubFunction's position in currentMenu's
            // list is its row index. -1 means the command is absent, and no row matches it.
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                // Returns to the submenu as last built; its contents are not refreshed.
                this.listBoxLink.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            // LINK要素へのコード例
            HtmlElement link = elementLink[index];
            // LINKを開くターゲットの取得
            String target = link.GetAttribute("target");

            // WebBrowserコントロールでtarget="_blank"に対応するため
            if (target == "_blank")
            {
                // Changing _blank to _self makes the click navigate inside this control rather
                // than asking for a new window.
                link.SetAttribute("target", "_self");
            }
            // Link複数回対策
            this.NewWindowHtmlElement = link;

            // LINKをクリック
            link.InvokeMember("click");
            // The page this click loads will be reported for URL learning.
            this.doWriteUrlStudyFlag = true;

            // Invalid and GoTopMenu both return to the top menu. Any other next action keeps this
            // list open with row 0 selected.
            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// ボタン一覧選択の決定
        /// </summary>
        private void DecisionButton()
        {
            int index = this.listBoxButton.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }
            if (elementButton.Count == 0 || index > elementButton.Count)
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxButton.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            HtmlElement button = elementButton[index];
            // Link複数回対策
            this.NewWindowHtmlElement = button;
            // Unlike a link, a button click does not set the URL-learning flag.
            button.InvokeMember("click");

            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// select一覧選択の決定
        /// </summary>
        private void DecisionSelect()
        {
            int index = this.listBoxSelect.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }
            if (elementSelect.Count == 0 || index > elementSelect.Count)
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxSelect.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            HtmlElement select = elementSelect[index];
            string type = select.GetAttribute("type");
            // Select elements report a type starting with "select-" and open their option list.
            // Radio buttons and checkboxes are clicked instead.
            if (type.StartsWith("select-"))
            {
                SetSelectOption(select);
                this.listBoxSelect.Visible = false;
                this.listBoxSelectOption.Visible = true;
                return;
            }

            // Clicking toggles a checkbox or sets a radio button in the page.
            select.InvokeMember("click");

            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                // A checkbox keeps the list open even when the next action is the top menu, so
                // several boxes can be ticked in a row.
                if (select.GetAttribute("type").Equals("checkbox", StringComparison.OrdinalIgnoreCase))
                {
                    SetListBoxSelectedIndex();
                    return;
                }
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// selectのオプション一覧選択の決定
        /// </summary>
        private void DecisionSelectOption()
        {
            int index = this.listBoxSelectOption.SelectedIndex;
            if (index < 0)
            {
                // ClearSelectOption runs before leaving so the option list does not carry over to
                // the next select.
                ClearSelectOption();
                GoTopMenu();
                return;
            }
            if (selectOptionList.Count == 0 || index > selectOptionList.Count)
            {
                GoTopMenu();
                return;
            }

            object o = selectOptionList[index];
            if (o is MenuInfo.SubFunction)
            {
                // Leaving a single select restores the first option whose status is "true".
                // Example: rows [Return, SelectReturn, A "false", B "true"] re-select B; when no
                // status is "true", every option's selected attribute is cleared.
                if (!saveSelectTag.GetAttribute("multiple").Equals("true", StringComparison.OrdinalIgnoreCase))
                {
                    int i = 0;
                    foreach (string status in selectOptionStatus)
                    {
                        if (status == "true")
                        {
                            HtmlElement option = (HtmlElement)selectOptionList[i];
                            option.SetAttribute("selected", "true");
                            break;
                        }
                        ++i;
                    }
                    // The loop ran to the end without finding a "true" status.
                    if (i >= selectOptionStatus.Count)
                    {
                        foreach (object os in selectOptionList)
                        {
                            if (os is HtmlElement)
                            {
                                ((HtmlElement)os).SetAttribute("selected", "");
                            }
                        }
                    }
                }

                MenuInfo.SubFunction subFunc = (MenuInfo.SubFunction)o;
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    ClearSelectOption();
                    GoTopMenu();
                    break;
                case MenuInfo.SubFunctionId.SelectReturn:
                    ClearSelectOption();
                    this.listBoxSelectOption.Visible = false;
                    this.listBoxSelect.Visible = true;
                    break;
                default:
                    break;
                }
                return;
            }
            if (o is HtmlElement)
            {
                // Choosing an option flips its status, so deciding the same option twice in a
                // multiple select turns it off again.
                if (selectOptionStatus[index] == "true")
                {
                    selectOptionStatus[index] = "false";
                }
                else
                {
                    selectOptionStatus[index] = "true";
                }
                if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
                {
                    // Multiple selects keep the option list open for more choices; a single select
                    // finishes here.
                    if (saveSelectTag.GetAttribute("multiple").Equals("true", StringComparison.OrdinalIgnoreCase))
                    {
                        SetListBoxSelectedIndex();
                        return;
                    }
                    ClearSelectOption();
                    GoTopMenu();
                    return;
                }
                SetListBoxSelectedIndex();
            }
        }

        /// <summary>
        /// テキスト入力一覧選択の決定
        /// </summary>
        private void DecisionTextInput()
        {
            int index = this.listBoxText.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }
            if (elementText.Count == 0 || index > elementText.Count)
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxText.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            // The browser gets focus first so the element's Focus call places the caret inside the
            // page.
            webBrowser1.Focus();

            HtmlElement text = elementText[index];

            try
            {
                // Elements that cannot take focus abort without suspending, and the list stays
                // visible.
                text.Focus();
            }
            catch (NotSupportedException)
            {
                return;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                return;
            }

            // ブラウザ画面が見えるように変更
            this.listBoxText.Visible = false;

            // ブラウザ起動指示
            this.webBrowser1.Left = 0; 
            // The label follows the browser to the left edge before SetControlSize lays out the
            // full width.
            this.urlLabel.Left = 0;
            SetControlSize();
            // Hands control to the input program with the on-input macro. When a later page loads
            // with the browser at Left 0, inputEndDataPelranixExchange resumes the browser.
            browserToPelranix.SuspendBrowser(this.macroAtInputString, CfgFile.NOCHANGE, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
        }

        /// <summary>
        /// お気に入りメニュー
        /// </summary>
        private void DecisionFavorites()
        {
            List<object> files = null;
            int index = this.listBoxFavorites.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }

            // Only a negative index is checked here; row types decide the branch.
            object o = favoritesList[index];
            if (o is MenuInfo.SubFunction)
            {
                MenuInfo.SubFunction subFunc = (MenuInfo.SubFunction)o;
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    GoTopMenu();
                    break;
                case MenuInfo.SubFunctionId.FavoritesParentDir:
                    // Moves up one folder. Both branches of the root test make the same call.
                    files = pelranixFavorites.GetFavorites(pelranixFavorites.CurrentDir.Parent);
                    if (pelranixFavorites.IsRootDir())
                    {
                        SetFavorites(files);
                    }
                    else
                    {
                        SetFavorites(files);
                    }

                    break;
                default:
                    break;
                }
                return;
            }
            if (o is UrlInfo)
            {
                string Url = ((UrlInfo)o).Url;
                try
                {
                    // A malformed or relative address throws UriFormatException, which is logged.
                    // The learning flag is set only when the address parsed, and the next-action
                    // step runs either way.
                    this.webBrowser1.Url = new System.Uri(Url);
                    this.doWriteUrlStudyFlag = true;
                }
                catch (System.UriFormatException uriEx)
                {
                    log.Error(uriEx.Message + Url);
                }
                if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
                {
                    GoTopMenu();
                    return;
                }
                SetListBoxSelectedIndex();
                return;
            }
            if (o is DirectoryInfo)
            {
                // Opening a folder relists its contents and keeps the favorites list shown.
                files = pelranixFavorites.GetFavorites((DirectoryInfo)o);
                SetFavorites(files);
                return;
            }
            if (o is MenuInfo)
            {
                // MenuInfo rows appear only in lists built by SetFavoritesEX.
                MenuInfo menu = (MenuInfo)o;
                switch (menu.Func)
                {
                case MenuInfo.FunctionId.FavoritesAddFile:
                    this.currentMenu = menu;
                    files = pelranixFavorites.GetRootFavorites();
                    SetFavoritesAddFile(files);
                    this.listBoxFavorites.Visible = false;
                    this.listBoxFavoritesAddFile.Visible = true;
                    break;
                case MenuInfo.FunctionId.FavoritesDelFile:
                    this.currentMenu = menu;
                    files = pelranixFavorites.GetRootFavorites();
                    SetFavoritesDel(files);
                    this.listBoxFavorites.Visible = false;
                    this.listBoxFavoritesDelFile.Visible = true;
                    break;
                default:
                    break;
                }
            }
        }

        /// <summary>
        /// ファボリット登録のお気に入りメニュー
        /// </summary>
        private void DecisionFavoritesAddFile()
        {
            List<object> files = null;
            ListBox listBox = this.listBoxFavoritesAddFile;
            int index = listBox.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }
            object o = favoritesList[index];
            if (o is MenuInfo.SubFunction)
            {
                MenuInfo.SubFunction subFunc = (MenuInfo.SubFunction)o;
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    GoTopMenu();
                    break;
                case MenuInfo.SubFunctionId.FavoritesAddFile:
                    if (this.document == null)
                    {
                        return;
                    }
                    // The favorite is saved into whatever folder pelranixFavorites currently
                    // points at, which is the folder the user has browsed into.
                    pelranixFavorites.AddFavorites(new BelteDex.Data.UrlInfo(this.document.Title, this.document.Url.ToString()));
                    GoTopMenu();
                    break;
                case MenuInfo.SubFunctionId.FavoritesParentDir:
                    // CurrentDir.Parent moves one level up; the list is rebuilt with its contents.
                    files = pelranixFavorites.GetFavorites(pelranixFavorites.CurrentDir.Parent);
                    SetFavoritesAddFile(files);
                    break;
                case MenuInfo.SubFunctionId.SelectReturn:
                    break;
                default:
                    break;
                }
                return;
            }
            if (o is DirectoryInfo)
            {
                // Entering a folder changes the folder that a later FavoritesAddFile saves into.
                files = pelranixFavorites.GetFavorites((DirectoryInfo)o);
                SetFavoritesAddFile(files);
            }
        }

        /// <summary>
        /// ファボリット削除のお気に入りメニュー
        /// </summary>
        private void DecisionFavoritesDelFile()
        {
            List<object> files = null;
            int index = this.listBoxFavoritesDelFile.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }

            object o = favoritesList[index];
            if (o is MenuInfo.SubFunction)
            {
                MenuInfo.SubFunction subFunc = (MenuInfo.SubFunction)o;
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    GoTopMenu();
                    break;
                case MenuInfo.SubFunctionId.FavoritesParentDir:
                    files = pelranixFavorites.GetFavorites(pelranixFavorites.CurrentDir.Parent);
                    if (pelranixFavorites.IsRootDir())
                    {
                        SetFavoritesDel(files);
                    }
                    else
                    {
                        SetFavoritesDel(files);
                    }

                    break;
                default:
                    break;
                }
                return;
            }
            if (o is UrlInfo)
            {
                try
                {
                    // Errors from the deletion are shown to the user in a message box, and the top
                    // menu follows either way.
                    pelranixFavorites.DelFavorites((UrlInfo)o);
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }

                GoTopMenu();
                return;
            }
            if (o is DirectoryInfo)
            {
                files = pelranixFavorites.GetFavorites((DirectoryInfo)o);
                // Browsing into a folder keeps the delete list open at that folder.
                SetFavoritesDel(files);
                return;
            }
        }

        /// <summary>
        /// URL候補メニュー
        /// </summary>
        private void DecisionPredict()
        {
            int index = this.listBoxPredict.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }
            if (urlCandidateList.Count == 0 || index > urlCandidateList.Count)
            {
                GoTopMenu();
                return;
            }
            // The leading rows are null placeholders, so choosing one of them returns to the top
            // menu at this check.
            if (urlCandidateList[index] == null)
            {
                GoTopMenu();
                return;
            }

            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxPredict.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            string url = urlCandidateList[index].Url;
            try
            {
                // Same rule as favorites: learning is flagged only for an address that parsed.
                this.webBrowser1.Url = new System.Uri(url);
                this.doWriteUrlStudyFlag = true;
            }
            catch (System.UriFormatException uriEx)
            {
                log.Error(uriEx.Message + url);
            }
            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// ブラウザの字体値決定
        /// </summary>
        private void DecisionBrowserFontSize()
        {
            int index = this.listBoxBrowserFontSize.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }

            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxBrowserFontSize.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            // Fontサイズの決定
            string fontSizetype = (string)this.listBoxBrowserFontSize.SelectedItem;
            // The SelectedItem text is both the type key and the value that is saved.
            beltedexfontsize.SetFontSizeType(fontSizetype);
            beltedexfontsize.SaveFontSizeInfo(fontSizetype);
            // Replaces the whole body style with the chosen font-size style, unlike the append
            // done on page load.
            webBrowser1.Document.Body.Style = beltedexfontsize.GetStyleString(fontSizetype);

            // 見栄えのリセット
            SetListBoxBrowserFontSize();

            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// ブラウザの倍率決定
        /// </summary>
        private void DecisionBrowserZoom()
        {
            int index = this.listBoxBrowserZoom.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }

            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxBrowserZoom.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            // Zoomサイズの決定
            string zoomSizeType = (string)this.listBoxBrowserZoom.SelectedItem;
            // The chosen text, such as "125%", sets the zoom type, and GetCurZoomRateInt turns it
            // into 125.
            beltedexzoom.SetZoomType(zoomSizeType);
            int zoomSize = beltedexzoom.GetCurZoomRateInt();
            // Rates outside 50–400 are neither applied nor saved, and the list stays as it is.
            if (zoomSize < 50 || zoomSize > 400)
            {
                return;
            }
            // Applied through the browser's optical zoom, which also scales positions.
            // GetCurRateDouble multiplies offsets for the cursor for that reason.
            webBrowserZoom(zoomSize);
            beltedexzoom.SaveZoomInfo(zoomSizeType);

            // 見栄えのリセット
            SetListBoxBrowserZoom();

            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// WebBrowser1を指定倍率に変更する
        /// </summary>
        /// <param name="nZoomValue"></param>
        private void webBrowserZoom(int nZoomValue)
        {
            // ActiveXInstance exposes the underlying IWebBrowser2, whose ExecWB carries the zoom
            // command that the managed wrapper does not offer.
            SHDocVw.IWebBrowser2 wb = (SHDocVw.IWebBrowser2)webBrowser1.ActiveXInstance;

            // The rate is passed boxed as a whole percent, for example 125.
            object pvaIn = nZoomValue;
            OLECMDID cmdID = OLECMDID.OLECMDID_OPTICAL_ZOOM;
            object pvaOut = null;
            wb.ExecWB(cmdID, OLECMDEXECOPT.OLECMDEXECOPT_DODEFAULT, ref pvaIn, ref pvaOut);
        }

        /// <summary>
        /// エンコード値決定
        /// </summary>
        private void DecisionEncode()
        {
            int index = this.listBoxEncode.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }

            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxEncode.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            // エンコードの決定
            string encodeType = (string)this.listBoxEncode.SelectedItem;
            // The current choice is set first, so the list rebuilt below reflects it.
            this.beltedexencode.SetEncodeType(encodeType);
            string encode = this.beltedexencode.GetEncodeString(encodeType);
            try
            {
                // Opens a fresh document, sets its encoding, and writes back the text that
                // GetDocEncodeString returns. The raw page bytes were handed over by DocStreamSave
                // on the last load.
                this.webBrowser1.Document.OpenNew(true);
                webBrowser1.Document.Encoding = encode;
                // Any failure is swallowed and the page stays as it was.
                this.webBrowser1.Document.Write(beltedexencode.GetDocEncodeString(encode));
            }
            catch
            {
                // エンコードに非対応環境
            }

            // 見栄えのリセット
            SetListBoxEncode();

            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// タスク切り替え決定
        /// </summary>
        private void DecisionTaskChange()
        {
            int index = this.listBoxTaskChange.SelectedIndex;
            if (index < 0)
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.MenuReturn))
            {
                GoTopMenu();
                return;
            }
            if (index == GetSubFunctionIndex(MenuInfo.SubFunctionId.SubmenuReturn))
            {
                this.listBoxTaskChange.Visible = false;
                this.listBoxSubMenu.Visible = true;
                return;
            }

            // ブラウザに行くための指示
            this.browserToPelranix.SuspendBrowser(this.macroAtInputString, CfgFile.NOCHANGE, new PelranixComnMemThreadBase.PelranixComnMemStringCallback(CallbackResponse));
            // Blocks the UI thread for one second between the suspend request and the switch.
            Thread.Sleep(1000);

            global::BelteDex.部品.BelteDexProcess belteDexProcess = new global::BelteDex.部品.BelteDexProcess();
            // Row index maps straight to taskCandidateList, because the command rows are null
            // placeholders matched earlier.
            belteDexProcess.TaskChange(taskCandidateList[index]);
            log.Debug("タスク名 = " + taskCandidateList[index].title);

            if (currentMenu.SelectedNextAction == MenuInfo.NextAction.Invalid || currentMenu.SelectedNextAction == MenuInfo.NextAction.GoTopMenu)
            {
                GoTopMenu();
                return;
            }
            SetListBoxSelectedIndex();
        }

        /// <summary>
        /// ブラウザを終了する
        /// </summary>
        private void BelteDexClose()
        {
            // Close runs FormClosed, which handles notifications and shared-memory cleanup;
            // Environment.Exit(0) then ends the process.
            this.Close();
            System.Environment.Exit(0);
        }

        private void SetFontSize(float fontSize)
        {
            // Builds a regular-style font of the given size and applies it to every list.
            Font font = new Font(new FontFamily(FONT_NAME), fontSize);
            SetFont(font);
            this.fontSize = fontSize;
            // Echoed into the debug text box with the current culture's number format.
            textFontSize.Text = fontSize.ToString();
        }

        private void SetBold(bool bold)
        {
            FontStyle fstyle = bold ? FontStyle.Bold : FontStyle.Regular;
            // Keeps the current size, taken from listBoxMenu, and changes only the style.
            Font font = new Font(new FontFamily(FONT_NAME), listBoxMenu.Font.Size, fstyle);
            SetFont(font);
            this.bold = bold;
        }

        private void SetFont(Font font)
        {
            // All fifteen list boxes get the same Font instance, so switching lists never changes
            // text size.
            listBoxMenu.Font = font;
            listBoxSubMenu.Font = font;
            listBoxLink.Font = font;
            listBoxButton.Font = font;
            listBoxSelect.Font = font;
            listBoxSelectOption.Font = font;
            listBoxText.Font = font;
            listBoxFavorites.Font = font;
            listBoxFavoritesAddFile.Font = font;
            listBoxPredict.Font = font;
            listBoxBrowserFontSize.Font = font;
            listBoxBrowserZoom.Font = font;
            listBoxEncode.Font = font;
            listBoxTaskChange.Font = font;
            listBoxFavoritesDelFile.Font = font;
        }

        /// <summary>
        /// トップメニューを表示する
        /// </summary>
        private void GoTopMenu()
        {
            // Restores the top menu's rows as the target of separator and anchor checks, and makes
            // the root the menu for the next decision.
            currentFuncList = this.topFuncList;
            currentMenu = this.belteDexMenu.TopMenu;

            this.listBoxSubMenu.Visible = false;
            this.listBoxLink.Visible = false;
            this.listBoxButton.Visible = false;
            this.listBoxSelect.Visible = false;
            this.listBoxSelectOption.Visible = false;
            this.listBoxText.Visible = false;
            this.listBoxFavorites.Visible = false;
            this.listBoxFavoritesAddFile.Visible = false;
            this.listBoxPredict.Visible = false;
            this.listBoxBrowserFontSize.Visible = false;
            this.listBoxBrowserZoom.Visible = false;
            this.listBoxEncode.Visible = false;
            this.listBoxTaskChange.Visible = false;
            this.listBoxFavoritesDelFile.Visible = false;

            // Every other list box is hidden first, because GetFocusList and Decision pick the
            // first visible list in a fixed order.
            this.listBoxMenu.Visible = true;
            this.listBoxMenu.SelectedIndex = 0;
            // If row 0 is a separator, the selection moves on to the next real entry.
            if (IsMenuSeparator())
            {
                NextListboxSelectedIndex();
            }


            // 271 is the menu column width and matches the designer's browser position.
            // SetControlSize sizes every list box to it.
            this.webBrowser1.Left = 271;
            this.urlLabel.Left = 271;
            SetControlSize();

            this.labelUrl.Text = "";

            // Focus goes to the menu so arrow keys act on it at once.
            this.listBoxMenu.Focus();
        }

        private List<object> SetListBoxTopMenu()
        {
            return SetListBoxTopMenu(this.listBoxMenu, this.belteDexMenu.TopMenu.MenuInfoList);
        }

        private List<object> SetListBoxTopMenu(ListBox listBox, List<MenuInfo> menuList)
        {
            // Items and objects are appended in step, so row i always matches funcList[i].
            listBox.Items.Clear();
            List<object> funcList = new List<object>();

            global::BelteDex.部品.BelteDexOsType osType = new global::BelteDex.部品.BelteDexOsType();
            foreach (MenuInfo menu in menuList)
            {
                // Back and Forward entries appear only when the browser history allows them; the
                // top menu is therefore rebuilt after each load.
                if (menu.Func == MenuInfo.FunctionId.BrowserBack)
                {
                    if (this.webBrowser1.CanGoBack)
                    {
                        listBox.Items.Add(menu.Name);
                        funcList.Add(menu);
                    }
                }
                else if (menu.Func == MenuInfo.FunctionId.BrowserForward)
                {
                    if (this.webBrowser1.CanGoForward)
                    {
                        listBox.Items.Add(menu.Name);
                        funcList.Add(menu);
                    }
                }
                else if (menu.Func == MenuInfo.FunctionId.Encode)
                {
                    // WinVista以上
                    if (osType.IsAfterVista())
                    {
                        listBox.Items.Add(menu.Name);
                        funcList.Add(menu);
                    }
                }
                else
                {
                    listBox.Items.Add(menu.Name);
                    funcList.Add(menu);
                }
            }
            // Row 0 starts selected; GoTopMenu moves off it when it is a separator.
            listBox.SelectedIndex = 0;
            return funcList;
        }

        /// <summary>
        /// 現在のサブメニューを見るやつ
        /// </summary>
        /// <param name="menu"></param>
        /// <returns></returns>
        private List<object> SetListBoxSubMenu(MenuInfo menu)
        {
            // Only SubMenu and FavoritesEX have a target list; any other function returns null.
            if (menu.Func == MenuInfo.FunctionId.SubMenu)
            {
                return SetListBoxSubMenu(listBoxSubMenu, menu.MenuInfoList, menu.SubFunctionList);
            }
            else if (menu.Func == MenuInfo.FunctionId.FavoritesEX)
            {
                return SetListBoxSubMenu(listBoxFavorites, menu.MenuInfoList, menu.SubFunctionList);
            }
            return null;
        }

        private List<object> SetListBoxSubMenu(ListBox listBox, List<MenuInfo> menuList, List<MenuInfo.SubFunction> subFuncList)
        {
            listBox.Items.Clear();
            List<object> funcList = new List<object>();

            global::BelteDex.部品.BelteDexOsType osType = new global::BelteDex.部品.BelteDexOsType();
            // SubFunctions are added first, so rows 0..n-1 are commands and GetSubFunctionIndex
            // positions match the rows.
            if (subFuncList != null)
            {
                foreach (MenuInfo.SubFunction func in subFuncList)
                {
                    listBox.Items.Add(func.Name);
                    funcList.Add(func);
                }
            }

            if (menuList != null)
            {
                foreach (MenuInfo menu in menuList)
                {
                    // Same filtering as the top menu: history-dependent Back and Forward, and
                    // Encode only when IsAfterVista is true.
                    if (menu.Func == MenuInfo.FunctionId.BrowserBack)
                    {
                        if (this.webBrowser1.CanGoBack)
                        {
                            listBox.Items.Add(menu.Name);
                            funcList.Add(menu);
                        }
                    }
                    else if (menu.Func == MenuInfo.FunctionId.BrowserForward)
                    {
                        if (this.webBrowser1.CanGoForward)
                        {
                            listBox.Items.Add(menu.Name);
                            funcList.Add(menu);
                        }
                    }
                    else if (menu.Func == MenuInfo.FunctionId.Encode)
                    {
                        // WinVista以上
                        if (osType.IsAfterVista())
                        {
                            listBox.Items.Add(menu.Name);
                            funcList.Add(menu);
                        }
                    }
                    else
                    {
                        listBox.Items.Add(menu.Name);
                        funcList.Add(menu);
                    }
                }
            }
            // An empty list gets no selection.
            if (listBox.Items.Count > 0)
            {
                listBox.SelectedIndex = 0;
            }
            return funcList;
        }

        /// <summary>
        /// 現在のメニューから機能を指定してメニュー情報を取得する
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private MenuInfo GetMenuInfo(MenuInfo.FunctionId func)
        {
            // Searches from currentMenu, so the result depends on the menu active at the time of
            // the call.
            return GetMenuInfo(func, this.currentMenu);
        }

        /// <summary>
        /// 指定メニューから機能を指定してメニュー情報を再帰的に取得する
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private MenuInfo GetMenuInfo(MenuInfo.FunctionId func, MenuInfo menu)
        {
            // Checks the given menu itself, then only its direct children. A function nested one
            // submenu deeper returns null.
            if (menu == null)
            {
                return null;
            }
            if (menu.Func == func)
            {
                return menu;
            }

            return GetMenuInfo(func, menu.MenuInfoList);
        }

        /// <summary>
        /// 指定メニューのサブメニュー一覧から機能を指定してメニュー情報を再帰的に取得する
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private MenuInfo GetMenuInfo(MenuInfo.FunctionId func, List<MenuInfo> menuInfoList)
        {
            MenuInfo subMenu = null;

            if (menuInfoList == null)
            {
                return null;
            }
            // The first child with a matching function wins.
            foreach (MenuInfo menuInfo in menuInfoList)
            {
                if (menuInfo.Func == func)
                {
                    subMenu = menuInfo;
                    break;
                }
            }
            return subMenu;
        }

        /// <summary>
        /// 現在のサブファンクションから機能を指定してのインデックス番号を取得
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private int GetSubFunctionIndex(MenuInfo.SubFunctionId func)
        {
            // The position within currentMenu's SubFunctionList, which equals the list row because
            // command rows come first.
            return GetSubFunctionIndex(func, this.currentMenu);
        }

        /// <summary>
        /// 指定メニューから機能を指定してのインデックス番号を取得する
        /// </summary>
        /// <param name="func"></param>
        /// <param name="menuInfo"></param>
        /// <returns></returns>
        private int GetSubFunctionIndex(MenuInfo.SubFunctionId func, MenuInfo menuInfo)
        {
            if (menuInfo == null)
            {
                return -1;
            }

            return GetSubFunctionIndex(func, menuInfo.SubFunctionList);
        }

        /// <summary>
        /// 指定メニューのサブメニュー一覧からインデックス番号を取得する
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private int GetSubFunctionIndex(MenuInfo.SubFunctionId func, List<MenuInfo.SubFunction> SubFuncList)
        {
            if (SubFuncList == null)
            {
                return -1;
            }
            for (int i = 0; i < SubFuncList.Count; i++)
            {
                if (SubFuncList[i].Func == func)
                {
                    return i;
                }
            }
            // -1 when the command is missing; no valid row equals it.
            return -1;
        }

        /// <summary>
        /// サブメニュー
        /// </summary>
        /// <param name="func"></param>
        /// <returns></returns>
        private MenuInfo.SubFunction GetSubFunction(MenuInfo.SubFunctionId func)
        {
            return GetSubFunction(func, this.currentMenu);
        }

        private MenuInfo.SubFunction GetSubFunction(MenuInfo.SubFunctionId func, MenuInfo menuInfo)
        {
            if (menuInfo == null)
            {
                return null;
            }

            // Returns the first matching SubFunction, or null when there is no menu, no list or no
            // match.
            return GetSubFunction(func, menuInfo.SubFunctionList);
        }

        private MenuInfo.SubFunction GetSubFunction(MenuInfo.SubFunctionId func, List<MenuInfo.SubFunction> SubFuncList)
        {
            MenuInfo.SubFunction subMenu = null;

            if (SubFuncList == null)
            {
                return null;
            }
            foreach (MenuInfo.SubFunction subFunc in SubFuncList)
            {
                if (subFunc.Func == func)
                {
                    subMenu = subFunc;
                    break;
                }
            }
            return subMenu;
        }

        private int ListBoxInit(ListBox listBox, MenuInfo menuInfo)
        {
            // The returned count is how many placeholder rows the caller pads its element list
            // with. With a null menu the list is cleared and 0 is returned.
            int i = 0;
            listBox.Items.Clear();
            if (menuInfo != null)
            {
                foreach (MenuInfo.SubFunction subFunc in menuInfo.SubFunctionList)
                {
                    listBox.Items.Add(subFunc.Name);
                    i += 1;
                    // Setting row 0 inside the loop means an empty command list leaves no
                    // selection.
                    listBox.SelectedIndex = 0;
                }
            }
            return i;
        }

        /// <summary>
        /// 現在フォーカスのあるリストボックスを返す
        /// </summary>
        /// <returns></returns>
        private ListBox GetFocusList()
        {
            // Picks by visibility in a fixed order, not by keyboard focus. Returns null when every
            // list is hidden, as when the browser is full width.
            ListBox listBox = null;
            if (this.listBoxMenu.Visible)
            {
                listBox = this.listBoxMenu;
            }
            else if (this.listBoxSubMenu.Visible)
            {
                listBox = this.listBoxSubMenu;
            }
            else if (this.listBoxLink.Visible)
            {
                listBox = this.listBoxLink;
            }
            else if (this.listBoxButton.Visible)
            {
                listBox = this.listBoxButton;
            }
            else if (this.listBoxSelect.Visible)
            {
                listBox = this.listBoxSelect;
            }
            else if (this.listBoxSelectOption.Visible)
            {
                listBox = this.listBoxSelectOption;
            }
            else if (this.listBoxText.Visible)
            {
                listBox = this.listBoxText;
            }
            else if (this.listBoxFavorites.Visible)
            {
                listBox = this.listBoxFavorites;
            }
            else if (this.listBoxFavoritesAddFile.Visible)
            {
                listBox = this.listBoxFavoritesAddFile;
            }
            else if (this.listBoxPredict.Visible)
            {
                listBox = this.listBoxPredict;
            }
            else if (this.listBoxBrowserFontSize.Visible)
            {
                listBox = this.listBoxBrowserFontSize;
            }
            else if (this.listBoxBrowserZoom.Visible)
            {
                listBox = this.listBoxBrowserZoom;
            }
            else if (this.listBoxEncode.Visible)
            {
                listBox = this.listBoxEncode;
            }
            else if (this.listBoxTaskChange.Visible)
            {
                listBox = this.listBoxTaskChange;
            }
            else if (this.listBoxFavoritesDelFile.Visible)
            {
                listBox = this.listBoxFavoritesDelFile;
            }
            return listBox;
        }

        /// <summary>
        /// 現在フォーカスのあるリストボックスの選択位置を初期値に返す
        /// </summary>
        private void SetListBoxSelectedIndex()
        {
            ListBox listBox = GetFocusList();
            // Stored so listBox_KeyDown can move keyboard focus to this list after the key is
            // handled.
            listBoxFocus = listBox;
            if (listBox == null)
            {
                return;
            }
            if (listBox.Items.Count > 0)
            {
                listBox.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// 初期不明の選択位置が選択区分か調べる
        /// </summary>
        /// <returns></returns>
        private bool IsMenuSeparator()
        {
            // This local hides the listBoxFocus field, so a separator check leaves the deferred
            // focus target untouched.
            ListBox listBoxFocus = GetFocusList();
            if (listBoxFocus == null)
            {
                return false;
            }
            return IsMenuSeparator(listBoxFocus, listBoxFocus.SelectedIndex);
        }

        /// <summary>
        /// 指定選択位置が選択区分か調べる
        /// </summary>
        /// <param name="listBox"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool IsMenuSeparator(ListBox listBox, int index)
        {
            // Separators exist only in the two menu lists, which are the lists currentFuncList
            // describes.
            if (listBox != listBoxMenu && listBox != listBoxSubMenu)
            {
                return false;
            }
            if (index < 0 || index >= currentFuncList.Count)
            {
                return false;
            }
            // A row is a separator when its MenuInfo or SubFunction has the MenuSeparate function.
            if (currentFuncList[index] is MenuInfo)
            {
                MenuInfo menu = (MenuInfo)currentFuncList[index];
                if (menu.Func != MenuInfo.FunctionId.MenuSeparate)
                {
                    return false;
                }
                return true;
            }
            if (currentFuncList[index] is MenuInfo.SubFunction)
            {
                MenuInfo.SubFunction subMenu = (MenuInfo.SubFunction)currentFuncList[index];
                if (subMenu.Func != MenuInfo.SubFunctionId.MenuSeparate)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 指定選択位置がタブ飛びできる項目か調べる
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        private bool IsMenuAnchor(ListBox listBox, int index)
        {
            // A row is an anchor when its entry in currentFuncList is marked ATab; Left and Right
            // jump between such rows.
            if (index < 0 || index >= currentFuncList.Count)
            {
                return false;
            }
            if (currentFuncList[index] is MenuInfo)
            {
                MenuInfo menu = (MenuInfo)currentFuncList[index];
                if (menu.Anchor != MenuInfo.AnchorTab.ATab)
                {
                    return false;
                }
                return true;
            }
            if (currentFuncList[index] is MenuInfo.SubFunction)
            {
                MenuInfo.SubFunction subMenu = (MenuInfo.SubFunction)currentFuncList[index];
                if (subMenu.Anchor != MenuInfo.AnchorTab.ATab)
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// コントロールのサイズ最適化
        /// </summary>
        private void SetControlSize()
        {
            // The browser's Left is the single source of the layout: 0 gives a full-width page,
            // 271 gives the menu column. urlLabel and every list box are placed from it, below the
            // debug panel while it is shown.
            int leftWidth = webBrowser1.Left;
            //------生成開始
            this.urlLabel.Top = this.debugMode ? this.panelDebug.Bottom : 0;
            // Example: a 1068×565 client area with the debug panel hidden gives the label top 0
            // and width 797 at Left 271.
            this.urlLabel.Width = this.ClientSize.Width - leftWidth;
            this.urlLabel.Left = leftWidth;

            // One pixel below the label's bottom. With the label at top 0 and 18 px tall, the
            // browser starts at 19 and is 546 high.
            webBrowser1.Top = urlLabel.Bottom + 1;
            webBrowser1.Width = this.ClientSize.Width - leftWidth;
            // The browser fills the client height below the 18 px address label.
            webBrowser1.Height = this.ClientSize.Height - webBrowser1.Top;
            //------生成終了


            Point p = new Point(0, this.urlLabel.Top);
            // Every list box fills the column left of the browser from the label's top down. At
            // Left 0 they get width 0, which also keeps them out of view.
            Size s = new Size(leftWidth, this.ClientSize.Height - this.urlLabel.Top);
            this.listBoxMenu.Location = p;
            this.listBoxMenu.Size = s;
            this.listBoxSubMenu.Location = p;
            this.listBoxSubMenu.Size = s;
            this.listBoxLink.Location = p;
            this.listBoxLink.Size = s;
            this.listBoxButton.Location = p;
            this.listBoxButton.Size = s;
            this.listBoxSelect.Location = p;
            this.listBoxSelect.Size = s;
            this.listBoxSelectOption.Location = p;
            this.listBoxSelectOption.Size = s;
            this.listBoxText.Location = p;
            this.listBoxText.Size = s;
            this.listBoxFavorites.Location = p;
            this.listBoxFavorites.Size = s;
            this.listBoxFavoritesAddFile.Location = p;
            this.listBoxFavoritesAddFile.Size = s;
            this.listBoxPredict.Location = p;
            this.listBoxPredict.Size = s;
            this.listBoxBrowserFontSize.Location = p;
            this.listBoxBrowserFontSize.Size = s;
            this.listBoxBrowserZoom.Location = p;
            this.listBoxBrowserZoom.Size = s;
            this.listBoxEncode.Location = p;
            this.listBoxEncode.Size = s;
            this.listBoxTaskChange.Location = p;
            this.listBoxTaskChange.Size = s;
            this.listBoxFavoritesDelFile.Location = p;
            this.listBoxFavoritesDelFile.Size = s;
        }

        /// <summary>
        /// WebBrowserのURLをSetする
        /// </summary>
        /// <param name="url"></param>
        private void SetBrowserUrl(string url)
        {
            try
            {
                // Uri rejects relative or malformed text with UriFormatException, which is logged.
                // Navigation then does not start, and URL learning is never flagged from here.
                webBrowser1.Url = new System.Uri(url);
            }
            catch (System.UriFormatException uriEx)
            {
                log.Error(uriEx.Message + url);
            }
            catch (System.Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// webBrowserからドキュメントソースを取得する
        /// </summary>
        /// <returns></returns>
        private string GetDocumentSource()
        {
            if (webBrowser1.DocumentStream == null)
            {
                return null;
            }

            // Decodes the stream with the encoding the document reports. Encoding.GetEncoding
            // throws for a name it does not know.
            System.Text.Encoding enc = System.Text.Encoding.GetEncoding(this.webBrowser1.Document.Encoding);
            Stream stream = this.webBrowser1.DocumentStream;
            StreamReader sr = new StreamReader(stream, enc);
            string html = sr.ReadToEnd();
            return html;
        }

        /// <summary>
        /// 現在フォーカスのあるselectのoptionのリストを作成
        /// </summary>
        private void SetSelectOption(HtmlElement select)
        {
            ListBox listBox = this.listBoxSelectOption;
            // The three parallel lists are cleared together and refilled in step.
            listBox.Items.Clear();
            selectOptionList.Clear();
            selectOptionStatus.Clear();
            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                listBox.Items.Add(subFunc.Name);
                selectOptionList.Add(subFunc);
                // Command rows get status "false" so the status indices line up with
                // selectOptionList.
                selectOptionStatus.Add("false");
            }

            selectOptionIndex = -1;
            saveSelectTag = select;
            // A select with no children lists only the commands.
            if(select.Children.Count == 0) {
                return;
            }
            int index = 0;
            foreach (HtmlElement option in select.Children)
            {
                // 子要素のoptionタグを取得
                HtmlElementCollection options = option.GetElementsByTagName("option");
                // A child with no nested option elements is listed as an option itself. A child
                // that contains options, such as a group, contributes each nested option instead.
                if (options.Count == 0)
                {
                    string text = option.InnerText;
                    if (text == null || text == "")
                    {
                        // Options without text get a running number shared across the whole
                        // select.
                        index += 1;
                        text = "オプション" + index.ToString();
                    }
                    // オプションを登録
                    listBox.Items.Add(text);
                    selectOptionList.Add(option);
                    // Stores the lower-cased selected attribute, which DecisionSelectOption later
                    // compares with "true" and "false".
                    string selected = option.GetAttribute("selected").ToLower();
                    selectOptionStatus.Add(selected);
                }
                else
                {
                    foreach (HtmlElement opt in options)
                    {
                        string text = opt.InnerText;
                        if (text == null || text == "")
                        {
                            index += 1;
                            text = "オプション" + index.ToString();
                        }
                        // オプションを登録
                        listBox.Items.Add(text);
                        selectOptionList.Add(opt);
                        string selected = opt.GetAttribute("selected").ToLower();
                        selectOptionStatus.Add(selected);
                    }
                }
            }
        }

        private void ClearSelectOption()
        {
            // Statuses are left as they are; SetSelectOption clears them before the next fill.
            this.listBoxSelectOption.Items.Clear();
            this.selectOptionList.Clear();
            this.selectOptionIndex = -1;
        }

        /// <summary>
        /// お気に入り一覧をSelectする
        /// </summary>
        private void SetFavorites(List<object> favorites)
        {
            favoritesList.Clear();
            ListBox listBox = this.listBoxFavorites;
            listBox.Items.Clear();
            // Every command is listed except FavoritesParentDir at the root. Row positions can
            // therefore differ from SubFunctionList positions, so the favorites decisions branch
            // on the row's type rather than on GetSubFunctionIndex.
            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesAddFile:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesAddFileMenu:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesDelFileMenu:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesParentDir:
                    if (!pelranixFavorites.IsRootDir())
                    {
                        listBox.Items.Add(subFunc.Name);
                        favoritesList.Add(subFunc);
                    }
                    break;
                default:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                }
            }
            if (favorites == null)
            {
                return;
            }
            foreach (object o in favorites)
            {
                // Favorites are listed by title and folders in brackets; "News" shows as "[News]".
                if (o is UrlInfo)
                {
                    listBox.Items.Add(((UrlInfo)o).Title);
                    favoritesList.Add(o);
                }
                else if (o is DirectoryInfo)
                {
                    listBox.Items.Add("[" + ((DirectoryInfo)o).Name + "]");
                    favoritesList.Add(o);
                }
                else
                {
                    // An entry of any other type stops the listing at that point.
                    return;
                }
            }
        }

        /// <summary>
        /// お気に入り一覧をSelectする
        /// </summary>
        private void SetFavoritesDel(List<object> favorites)
        {
            favoritesList.Clear();
            ListBox listBox = this.listBoxFavoritesDelFile;
            listBox.Items.Clear();
            // As in SetFavorites, every command except the parent-folder row at the root ends up
            // in the list.
            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesDelFileMenu:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesParentDir:
                    if (!pelranixFavorites.IsRootDir())
                    {
                        listBox.Items.Add(subFunc.Name);
                        favoritesList.Add(subFunc);
                    }
                    break;
                default:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                }
            }
            if (favorites == null)
            {
                return;
            }
            foreach (object o in favorites)
            {
                if (o is UrlInfo)
                {
                    listBox.Items.Add(((UrlInfo)o).Title);
                    favoritesList.Add(o);
                }
                else if (o is DirectoryInfo)
                {
                    listBox.Items.Add("[" + ((DirectoryInfo)o).Name + "]");
                    favoritesList.Add(o);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// お気に入り一覧をSelectする(選択結果記録メニュー付き)
        /// </summary>
        private void SetFavoritesEX(List<object> favorites, List<MenuInfo> menuList)
        {
            favoritesList.Clear();
            ListBox listBox = this.listBoxFavorites;
            listBox.Items.Clear();
            // Same command rows as SetFavorites. The menu rows and then the favorites follow them.
            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesAddFile:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesAddFileMenu:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesDelFileMenu:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesParentDir:
                    if (!pelranixFavorites.IsRootDir())
                    {
                        listBox.Items.Add(subFunc.Name);
                        favoritesList.Add(subFunc);
                    }
                    break;
                default:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                }
            }
            // Favorites選択記録メニュー
            if (menuList != null)
            {
                // MenuInfo rows go between the commands and the favorites, with Back and Forward
                // only when the history allows.
                foreach (MenuInfo menu in menuList)
                {
                    if (menu.Func == MenuInfo.FunctionId.BrowserBack)
                    {
                        if (this.webBrowser1.CanGoBack)
                        {
                            listBox.Items.Add(menu.Name);
                            favoritesList.Add(menu);
                        }
                    }
                    else if (menu.Func == MenuInfo.FunctionId.BrowserForward)
                    {
                        if (this.webBrowser1.CanGoForward)
                        {
                            listBox.Items.Add(menu.Name);
                            favoritesList.Add(menu);
                        }
                    }
                    else
                    {
                        listBox.Items.Add(menu.Name);
                        favoritesList.Add(menu);
                    }
                }
            }

            if (favorites == null)
            {
                return;
            }
            foreach (object o in favorites)
            {
                if (o is UrlInfo)
                {
                    listBox.Items.Add(((UrlInfo)o).Title);
                    favoritesList.Add(o);
                }
                else if (o is DirectoryInfo)
                {
                    listBox.Items.Add("[" + ((DirectoryInfo)o).Name + "]");
                    favoritesList.Add(o);
                }
                else
                {
                    return;
                }
            }
        }

        /// <summary>
        /// お気に入り登録のお気に入り一覧をSelectする
        /// </summary>
        private void SetFavoritesAddFile(List<object> favorites)
        {
            favoritesList.Clear();
            ListBox listBox = this.listBoxFavoritesAddFile;
            listBox.Items.Clear();
            // Commands first; only folders follow, because a new favorite is saved into the folder
            // being browsed.
            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                switch (subFunc.Func)
                {
                case MenuInfo.SubFunctionId.MenuReturn:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesAddFile:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                case MenuInfo.SubFunctionId.FavoritesParentDir:
                    if (!pelranixFavorites.IsRootDir())
                    {
                        listBox.Items.Add(subFunc.Name);
                        favoritesList.Add(subFunc);
                    }
                    break;
                default:
                    listBox.Items.Add(subFunc.Name);
                    favoritesList.Add(subFunc);
                    break;
                }
            }
            if (favorites == null)
            {
                return;
            }
            foreach (object o in favorites)
            {
                if (o is DirectoryInfo)
                {
                    listBox.Items.Add("[" + ((DirectoryInfo)o).Name + "]");
                    favoritesList.Add(o);
                }
            }
        }

        /// <summary>
        /// URL候補一覧をSelectする
        /// </summary>
        private void SetUrlCandidates(List<UrlInfo> urlCandidates)
        {
            urlCandidateList.Clear();
            // Placeholders keep the rows aligned: with two commands, the first candidate sits at
            // row 2 and at urlCandidateList[2].
            int i = ListBoxInit(this.listBoxPredict, GetMenuInfo(MenuInfo.FunctionId.UrlCandidates));
            for (int j = 0; j < i; j++)
            {
                urlCandidateList.Add(null);
            }

            // Null or empty input, as when the list first opens, leaves only the command rows.
            if (urlCandidates == null || urlCandidates.Count <= 0)
            {
                return;
            }
            foreach (UrlInfo urlCandidate in urlCandidates)
            {
                this.listBoxPredict.Items.Add(urlCandidate.Title);
                urlCandidateList.Add(urlCandidate);
            }
        }

        /// <summary>
        /// 実行中タスク切り替え一覧をSelectする
        /// </summary>
        private void SetTaskCandidateList()
        {
            taskCandidateList.Clear();
            // Same padding scheme as the URL candidates.
            int i = ListBoxInit(this.listBoxTaskChange, GetMenuInfo(MenuInfo.FunctionId.BrowserTaskChange));
            for (int j = 0; j < i; j++)
            {
                taskCandidateList.Add(null);
            }

            // プロセスの取得
            global::BelteDex.部品.BelteDexProcess belteDexProcess = new global::BelteDex.部品.BelteDexProcess();
            // Each process entry is listed by its title.
            List<global::BelteDex.部品.BelteDexProcessData> taskCandidates = belteDexProcess.GetProcessList();
            foreach (global::BelteDex.部品.BelteDexProcessData taskCandidate in taskCandidates)
            {
                taskCandidateList.Add(taskCandidate);
                this.listBoxTaskChange.Items.Add(taskCandidate.title);
            }
        }

        /// <summary>
        /// ブラウザの文字サイズ一覧をSelectする
        /// </summary>
        private void SetListBoxBrowserFontSize()
        {
            ListBox listBox = this.listBoxBrowserFontSize;
            listBox.Items.Clear();

            // Command rows come first so GetSubFunctionIndex matches them.
            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                listBox.Items.Add(subFunc.Name);
            }

            // ページがないならここから変更出来ない
            if (this.document == null)
            {
                return;
            }

            string[] items = beltedexfontsize.DisplayItems();

            foreach (string item in items)
            {
                listBox.Items.Add(item);
            }
        }

        /// <summary>
        /// ブラウザの倍率一覧をSelectする
        /// </summary>
        private void SetListBoxBrowserZoom()
        {
            ListBox listBox = this.listBoxBrowserZoom;
            listBox.Items.Clear();
            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                listBox.Items.Add(subFunc.Name);
            }

            // ページがないならここから変更出来ない
            if (this.document == null)
            {
                return;
            }

            string[] items = beltedexzoom.DisplayItems();

            foreach (string item in items)
            {
                listBox.Items.Add(item);
            }
        }

        /// <summary>
        /// ブラウザのエンコード形式一覧をSelectする
        /// </summary>
        private void SetListBoxEncode()
        {
            ListBox listBox = this.listBoxEncode;
            listBox.Items.Clear();

            foreach (MenuInfo.SubFunction subFunc in currentMenu.SubFunctionList)
            {
                listBox.Items.Add(subFunc.Name);
            }

            // ページがないならここから変更出来ない
            if (this.document == null)
            {
                return;
            }

            // 現在のエンコード形式の取得
            this.beltedexencode.SetDefaultEncodeType(document.Encoding);

            string[] items = beltedexencode.DisplayItems();

            foreach (string item in items)
            {
                listBox.Items.Add(item);
            }
        }

        #region Delegate IF

        /// <summary>
        /// ブラウザ終了時のマクロ
        /// </summary>
        /// <param name="macroAtEnd"></param>
        private void SetMacroAtEnd(string macroAtEnd)
        {
            // Used later by FormClosed for the end notice.
            this.macroAtEndString = macroAtEnd;
        }

        /// <summary>
        /// 文字入力時のマクロ
        /// </summary>
        /// <param name="macroAtInput"></param>
        private void SetMacroAtInput(string macroAtInput)
        {
            // Used by text input and task switching when control is handed over.
            this.macroAtInputString = macroAtInput;
        }

        /// <summary>
        /// 文字入力終了時のマクロ
        /// </summary>
        /// <param name="macroAtInputEnd"></param>
        private void SetMacroAtInputEnd(string macroAtInputEnd)
        {
            // Used when a page load resumes the browser after input.
            this.macroAtInputEndString = macroAtInputEnd;
        }
        #endregion

        /// <summary>
        /// デバッグモード
        /// </summary>
        /// <param name="debugMode"></param>
        private void SetDebugMode(bool debugMode)
        {
            // The panel's visibility is set first, so SetControlSize places the label under it.
            // The panel bottom is 72, so the label top becomes 72 and the browser top 91.
            this.debugMode = debugMode;

            if (debugMode)
            {
                this.webBrowser1.Top = 50;
                this.panelDebug.Visible = true;
            }
            else
            {
                this.webBrowser1.Top = 0;
                this.panelDebug.Visible = false;
            }
            // SetControlSize recomputes the browser's top from the label, replacing the value set
            // above.
            SetControlSize();
        }

        /// <summary>
        /// 共有メモリの初期化
        /// </summary>
        private bool ComnMemInit()
        {
            // Outgoing channel first. If the incoming one fails, the outgoing one is finalized, so
            // no channel stays half open.
            bool result = this.browserToPelranix.Initialize();
            if (!result)
            {
                return false;
            }
            result = this.pelranixToBrowser.Initialize();
            if (!result)
            {
                this.browserToPelranix.Finalize();
                return false;
            }
            // Set only when both channels are open; FormClosed relies on it.
            IsComnMemInitCompleted = true;
            return true;
        }

        /// <summary>
        /// 共有メモリの後始末
        /// </summary>
        private bool ComnMemFinish()
        {
            // Cleared before releasing so a later FormClosed does nothing.
            IsComnMemInitCompleted = false;

            // Both channels are finalized even if the first fails. The result is true only when
            // both succeed.
            bool e1 = this.browserToPelranix.Finalize();
            bool e2 = this.pelranixToBrowser.Finalize();
            if (!e1)
            {
                return false;
            }
            return e2;
        }
        #region ▼変更禁止▼

        /// <summary>
        /// URL候補取得応答
        /// </summary>
        /// <param name="receiveData"></param>
        private void CallbackResponseUrlCandidates(String receiveData)
        {
            log.Info("read URL候補取得応答");
            // The reply is parsed on the channel's callback; an empty or unreadable reply leaves
            // the list with only its command rows.
            List<UrlInfo> candidates = browserToPelranix.AnalysisUrlCandidate(receiveData);

            if (candidates == null || candidates.Count <= 0)
            {
                return;
            }

            // The list box must be touched on the UI thread, so SetUrlCandidates runs through
            // Invoke.
            InvokeListUrlInfo(new PelranixDelegateListUrlInfo(SetUrlCandidates), candidates);
        }

        /// <summary>
        /// Pete応答受信時コールバック
        /// </summary>
        /// <param name="receiveData"></param>
        private void CallbackResponse(String receiveData)
        {
            log.Debug("read 応答<" + receiveData + ">");
            // Replies that are not OK/NG answers are ignored; others are parsed only for logging.
            if (!this.browserToPelranix.IsResponseOkng(receiveData))
            {
                return;
            }

            try
            {
                bool okng = this.browserToPelranix.AnalysisOkng(receiveData);
                log.Debug("応答=" + okng.ToString());
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        /// <summary>
        /// Pete指示受信時コールバック
        /// </summary>
        /// <param name="receiveData"></param>
        private void CallbackIndicate(String receiveData)
        {
            //Pete指示受信
            log.Debug("read (Pelranix→ブラウザ)<" + receiveData + ">");

            try
            {
                // One message may carry several indications, which are split and handled in order.
                string[] indicateArray = this.pelranixToBrowser.IndicateSplit(receiveData);
                if(indicateArray == null) {
                    return;
                }
                foreach (string indicate in indicateArray)
                {
                    if (indicate == null || indicate == "") {
                        continue;
                    }
                    if (this.pelranixToBrowser.IsIndicateExit(indicate))
                    {
                        log.Info("read ブラウザ終了指示<" + indicate + ">");
                        // Set before closing, so FormClosed does not send an end notice of its
                        // own.
                        this.indicateExit = true;
                        // The reply is written synchronously before the form closes. The method
                        // returns without re-arming IndicateRead because the process is ending.
                        this.pelranixToBrowser.SyncWriteResponse(true);
                        InvokeVoid(new PelranixDelegateVoid(BelteDexClose));
                        return;
                    }
                    else if (this.pelranixToBrowser.IsIndicateStartScan(indicate))
                    {
                        log.Info("read スキャン開始指示<" + indicate + ">");
                        // Every action is marshalled with Invoke, which waits for the UI thread,
                        // so indications run one after another in arrival order.
                        InvokeVoid(new PelranixDelegateVoid(this.ScanStart));
                    }
                    else if (this.pelranixToBrowser.IsIndicateStopScan(indicate))
                    {
                        log.Info("read スキャン停止指示<" + indicate + ">");
                        InvokeVoid(new PelranixDelegateVoid(this.ScanStop));
                    }
                    else if (this.pelranixToBrowser.IsIndicateGoTopMenu(indicate))
                    {
                        log.Info("read トップメニュー表示指示<" + indicate + ">");
                        InvokeVoid(new PelranixDelegateVoid(this.GoTopMenu));
                    }
                    else if (this.pelranixToBrowser.IsIndicateEventClick(indicate))
                    {
                        log.Info("read 確定指示<" + indicate + ">");
                        InvokeVoid(new PelranixDelegateVoid(this.Decision));
                    }
                    else if (this.pelranixToBrowser.IsIndicateEventBack(indicate))
                    {
                        log.Info("read リスト前選択指示<" + indicate + ">");
                        InvokeVoid(new PelranixDelegateVoid(this.BackListboxSelectedIndex));
                    }
                    else if (this.pelranixToBrowser.IsIndicateEventNext(indicate))
                    {
                        log.Info("read リスト次選択指示<" + indicate + ">");
                        InvokeVoid(new PelranixDelegateVoid(this.NextListboxSelectedIndex));
                    }
                    else if (this.pelranixToBrowser.IsIndicateEventUrl(indicate))
                    {
                        log.Info("read URL指示<" + indicate + ">");
                        String url = this.pelranixToBrowser.AnalysisEventUrl(indicate);
                        // The parsed address goes through SetBrowserUrl, so it is not flagged for
                        // URL learning.
                        InvokeString(new PelranixDelegateString(this.SetBrowserUrl), url);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetScanSpeed(indicate))
                    {
                        log.Info("read スキャン速度設定指示<" + indicate + ">");
                        int speed = this.pelranixToBrowser.AnalysisSetScanSpeed(indicate);
                        // The indication carries 100 ms units, the same as the text box; 6 becomes
                        // 600 ms.
                        speed *= DEFAULT_URLCANDIDATE_COUNT;
                        InvokeInt(new PelranixDelegateInt(this.SetScanSpeed), speed);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetTimerSameGroup(indicate))
                    {
                        log.Info("read スキャン繰り返し回数設定指示<" + indicate + ">");
                        int timerSameGroup = this.pelranixToBrowser.AnalysisSetTimerSameGroup(indicate);
                        InvokeInt(new PelranixDelegateInt(this.SetScanTimerSameGroup), timerSameGroup);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetTimerWait(indicate))
                    {
                        log.Info("read スキャン停止時間設定指示<" + indicate + ">");
                        int timerWait = this.pelranixToBrowser.AnalysisSetTimerWait(indicate);
                        // Also in 100 ms units; 20 becomes a 2000 ms pause.
                        timerWait *= DEFAULT_URLCANDIDATE_COUNT;
                        InvokeInt(new PelranixDelegateInt(this.SetScanTimerWait), timerWait);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetFontSize(indicate))
                    {
                        log.Info("read フォントサイズ設定指示<" + indicate + ">");
                        float size = this.pelranixToBrowser.AnalysisSetFontSize(indicate);
                        InvokeFloat(new PelranixDelegateFloat(this.SetFontSize), size);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetBold(indicate))
                    {
                        log.Info("read 太字設定指示<" + indicate + ">");
                        bool bold = this.pelranixToBrowser.AnalysisSetBold(indicate);
                        InvokeBoolean(new PelranixDelegateBoolean(this.SetBold), bold);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetMacroAtEnd(indicate))
                    {
                        log.Info("read ブラウザ終了時マクロ設定指示<" + indicate + ">");
                        string macroAtEnd = this.pelranixToBrowser.AnalysisSetMacroAtEnd(indicate);
                        InvokeString(new PelranixDelegateString(this.SetMacroAtEnd), macroAtEnd);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetMacroAtInput(indicate))
                    {
                        log.Info("read 文字入力時マクロ設定指示<" + indicate + ">");
                        string macroAtInput = this.pelranixToBrowser.AnalysisSetMacroAtInput(indicate);
                        InvokeString(new PelranixDelegateString(this.SetMacroAtInput), macroAtInput);
                    }
                    else if (this.pelranixToBrowser.IsIndicateSetMacroAtInputEnd(indicate))
                    {
                        log.Info("read 文字入力終了時マクロ設定指示<" + indicate + ">");
                        string macroAtInputEnd = this.pelranixToBrowser.AnalysisSetMacroAtInputEnd(indicate);
                        InvokeString(new PelranixDelegateString(this.SetMacroAtInputEnd), macroAtInputEnd);
                    }
                    else
                    {
                        log.Warn("unknown<" + indicate + ">");
                    }
                }
                // One OK response covers the whole batch, written without waiting.
                this.pelranixToBrowser.AsyncWriteResponse(true, new PelranixComnMemThreadBase.PelranixComnMemBoolCallback(CallbackWriteResult));
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
                // Any exception turns the batch response into NG.
                this.pelranixToBrowser.AsyncWriteResponse(false, new PelranixComnMemThreadBase.PelranixComnMemBoolCallback(CallbackWriteResult));
            }
            // Re-arms the listener after each batch. Without it, no further indication would be
            // read.
            this.pelranixToBrowser.IndicateRead(new PelranixComnMemThreadBase.PelranixComnMemStringCallback(this.CallbackIndicate));
        }

        /// <summary>
        /// 非同期書込スレッド終了通知受信時コールバック
        /// </summary>
        /// <param name="writeResult"></param>
        private void CallbackWriteResult(Boolean writeResult)
        {
            // Only logs the result of the asynchronous response write.
            log.Debug("書き込み結果 " + writeResult.ToString());
        }
        #endregion

        /// <summary>
        /// 引数の無いメソッドを匿名デリゲートで実行する
        /// </summary>
        /// <param name="callback"></param>
        private void InvokeVoid(PelranixDelegateVoid callback)
        {
            // Control.Invoke runs the delegate on the UI thread and blocks the calling thread
            // until it returns.
            PelranixDelegateVoid d = new PelranixDelegateVoid(callback.Invoke);
            this.Invoke(d);
        }

        /// <summary>
        /// 引数がbooleanのメソッドを匿名デリゲートで実行する
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        private void InvokeBoolean(PelranixDelegateBoolean callback, object param)
        {
            PelranixDelegateBoolean d = new PelranixDelegateBoolean(callback.Invoke);
            // The argument is boxed into an object array; Invoke unboxes it when calling the typed
            // delegate.
            this.Invoke(d, new object[] { param });
        }

        /// <summary>
        /// 引数がintのメソッドを匿名デリゲートで実行する
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        private void InvokeInt(PelranixDelegateInt callback, object param)
        {
            PelranixDelegateInt d = new PelranixDelegateInt(callback.Invoke);
            this.Invoke(d, new object[] { param });
        }

        /// <summary>
        /// 引数がfloatのメソッドを匿名デリゲートで実行する
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        private void InvokeFloat(PelranixDelegateFloat callback, object param)
        {
            PelranixDelegateFloat d = new PelranixDelegateFloat(callback.Invoke);
            this.Invoke(d, new object[] { param });
        }

        /// <summary>
        /// 引数がstringのメソッドを匿名デリゲートで実行する
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="param"></param>
        private void InvokeString(PelranixDelegateString callback, object param)
        {
            PelranixDelegateString d = new PelranixDelegateString(callback.Invoke);
            this.Invoke(d, new object[] { param });
        }

        /// <summary>
        /// 引数がUrlInfoのメソッドを匿名デリゲートで実行する
        /// </summary>
        /// <param name="callback"></param>
        /// <param name="urlInfoList"></param>
        private void InvokeListUrlInfo(PelranixDelegateListUrlInfo callback, List<UrlInfo> urlInfoList)
        {
            PelranixDelegateListUrlInfo d = new PelranixDelegateListUrlInfo(callback.Invoke);
            this.Invoke(d, new object[] { urlInfoList });
        }

        private void webBrowser1_NewWindow(object sender, CancelEventArgs e)
        {
            // ブラウザから新しいブラウザが起動するのをキャンセルし、呼び出し元へcancelを返す
            e.Cancel = true;
            //Link複数回対策
            if (this.NewWindowHtmlElement != null)
            {
                // WebBrowserコントロールでtarget="_blank"に対応するため
                if (this.NewWindowHtmlElement.GetAttribute("target") == "_blank")
                {
                    // Changed so a later click on the same element navigates in place.
                    this.NewWindowHtmlElement.SetAttribute("target", "_self");
                }
                // The link's address opens in this window.
                this.webBrowser1.Url = new System.Uri(this.webBrowser1.Url, this.NewWindowHtmlElement.GetAttribute("href"));
                // Cleared so a later unrelated NewWindow event does not reuse this element.
                this.NewWindowHtmlElement = null;
            }
        }

        private void BelteDexMainForm_LocationChanged(object sender, EventArgs e)
        {
            if (this.webBrowser1.Document == null)
            {
                return;
            }
            if (this.selectDocumentElementType == 0)
            {
                return;
            }

            if (this.petecur.Created)
            {
                // Moving the form moves the page origin on screen, because the origin includes the
                // form's Left and Top. The element offsets stay valid and are reused.
                HtmlElementCollection hc = this.webBrowser1.Document.GetElementsByTagName("html");
                double dZoomRate = beltedexzoom.GetCurRateDouble();

                pelranixScrX = GetScrXPosition(hc, dZoomRate);
                pelranixScrY = GetScrYPosition(hc, dZoomRate);

                if (this.Top + this.webBrowser1.Top > this.pelranixCurY + this.pelranixScrY || this.Left + this.webBrowser1.Left > this.pelranixCurX + this.pelranixScrX
                    || this.Bottom < this.pelranixCurY + this.pelranixScrY + this.pelranixCurH || this.Right < this.pelranixCurX + this.pelranixScrX + this.pelranixCurW)
                {
                    this.petecur.MoveCurWinClear();
                }
                else
                {
                    this.petecur.MoveCurWin(this.pelranixCurX + this.pelranixScrX, this.pelranixCurY + this.pelranixScrY, this.pelranixCurW, this.pelranixCurH);
                }
            }
        }

        private void BelteDexMainForm_Activated(object sender, EventArgs e)
        {
            if (this.webBrowser1.Document != null)
            {
                if (this.selectDocumentElementType > 0)
                {
                    if (this.petecur.Created)
                    {
                        // Reuses the stored coordinates without recomputing, redrawing the cursor
                        // that Deactivate cleared.
                        if (this.Top + this.webBrowser1.Top > this.pelranixCurY + this.pelranixScrY || this.Left + this.webBrowser1.Left > this.pelranixCurX + this.pelranixScrX
                            || this.Bottom < this.pelranixCurY + this.pelranixScrY + this.pelranixCurH || this.Right < this.pelranixCurX + this.pelranixScrX + this.pelranixCurW)
                        {
                            this.petecur.MoveCurWinClear();
                        }
                        else
                        {
                            this.petecur.MoveCurWin(this.pelranixCurX + this.pelranixScrX, this.pelranixCurY + this.pelranixScrY, this.pelranixCurW, this.pelranixCurH);
                        }
                    }
                }
            }
        }

        private void BelteDexMainForm_VisibleChanged(object sender, EventArgs e)
        {
        }

        private void BelteDexMainForm_Leave(object sender, EventArgs e)
        {
        }

        private void BelteDexMainForm_Deactivate(object sender, EventArgs e)
        {
            // The cursor is hidden whenever the form loses activation.
            if (this.petecur.Created)
            {
                this.petecur.MoveCurWinClear();
            }
        }

        private void webBrowser1_FileDownload(object sender, EventArgs e)
        {
        }

        private void webBrowser1_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
        }

        private void webBrowser1_Resize(object sender, EventArgs e)
        {
            if (this.webBrowser1.Document == null)
            {
                return;
            }
            if (this.selectDocumentElementType == 0)
            {
                return;
            }

            if (this.petecur.Created)
            {
                // A resize can reflow the page, so both the origin and the element offsets are
                // recomputed; the width and height keep their earlier values.
                HtmlElementCollection hc = this.webBrowser1.Document.GetElementsByTagName("html");
                HtmlElement element;
                switch (this.selectDocumentElementType)
                {
                    // Maps the stored kind and row back to the element list filled by
                    // webBrowserDocumentLoadedSet.
                    case 1: element = elementLink[documentSelectedIndex]; break;
                    case 2: element = elementButton[documentSelectedIndex]; break;
                    case 3: element = elementSelect[documentSelectedIndex]; break;
                    case 4: element = elementText[documentSelectedIndex]; break;
                    default: return;
                }
                double dZoomRate = beltedexzoom.GetCurRateDouble();

                this.pelranixScrX = GetScrXPosition(hc, dZoomRate);
                this.pelranixScrY = GetScrYPosition(hc, dZoomRate);
                this.pelranixCurX = findPosX(element, dZoomRate);
                this.pelranixCurY = findPosY(element, dZoomRate);

                if (this.Top + this.webBrowser1.Top > this.pelranixCurY + this.pelranixScrY || this.Left + this.webBrowser1.Left > this.pelranixCurX + this.pelranixScrX
                    || this.Bottom < this.pelranixCurY + this.pelranixScrY + this.pelranixCurH || this.Right < this.pelranixCurX + this.pelranixScrX + this.pelranixCurW)
                {
                    this.petecur.MoveCurWinClear();
                }
                else
                {
                    this.petecur.MoveCurWin(this.pelranixCurX + this.pelranixScrX, this.pelranixCurY + this.pelranixScrY, this.pelranixCurW, this.pelranixCurH);
                }
            }
        }

        #region Web page Element method
        /// <summary>
        /// 文書読み込み完了時の初期処理
        /// </summary>
        private void webBrowserDocumentLoadedSet()
        {
            // The earlier selection belongs to the old page, so the kind, the index and the cursor
            // are reset before anything else.
            selectDocumentElementType = 0;
            this.documentSelectedIndex = 0;
            this.petecur.MoveCurWinClear();

            // Reset before the GetMenuInfo calls below, which search from currentMenu.
            currentMenu = this.belteDexMenu.TopMenu;
            this.document = webBrowser1.Document;
            // Each load returns a new window object, so the scroll handler is attached again for
            // the new page.
            this.webBrowser1.Document.Window.Scroll += new HtmlElementEventHandler(Window_Scroll);

            setBodyStyleFontSize(this.document);
            
            // ストリームメモリからデータを読み込み文字列に転送
            byte[] buffer = new byte[this.webBrowser1.DocumentStream.Length];
            // The stream is copied into a buffer of its full length and handed to beltedexencode
            // for later re-encoding.
            this.webBrowser1.DocumentStream.Read(buffer, 0, (int)webBrowser1.DocumentStream.Length);
            this.beltedexencode.DocStreamSave(buffer);

            // The form caption follows the page title, which is why CreateParams fixes the class
            // name.
            this.Text = this.document.Title;
            this.textUrl.Text = this.document.Url.ToString();
            this.urlLabel.Text = this.document.Url.ToString();

            // 終了後からの入力データをPeteに書込む
            inputEndDataPelranixExchange(this.document);

            // リンク一覧メニューを設定
            getLinkMenuItem(this.document);

            // ボタン一覧メニューを設定
            int i;
            // One pass over input elements fills the button, choice and text lists; textareas and
            // select elements are appended afterwards.
            HtmlElementCollection els = this.document.GetElementsByTagName("input");
            // Button padding is built before the loop so the pass can append rows straight after
            // the placeholders.
            i = ListBoxInit(this.listBoxButton, GetMenuInfo(MenuInfo.FunctionId.Button));
            elementButton.Clear();
            for (int j = 0; j < i; j++)
            {
                elementButton.Add(null);
            }

            // フォーム(select)一覧メニューを設定
            this.listBoxSelect.Items.Clear();
            elementSelect.Clear();
            MenuInfo select = GetMenuInfo(MenuInfo.FunctionId.Select);
            if (select != null)
            {
                // The choice list gets only the first command row, matched by one null element.
                this.listBoxSelect.Items.Add(select.SubFunctionList[0].Name);
                elementSelect.Add(null);
            }
            selectOptionList.Clear();

            // エリア(入力欄.)一覧メニューを設定
            i = ListBoxInit(this.listBoxText, GetMenuInfo(MenuInfo.FunctionId.Text));
            elementText.Clear();
            for (int j = 0; j < i; j++)
            {
                elementText.Add(null);
            }

            string text;
            int iChk = 0;
            int iBtn = 0;
            int iTxt = 0;
            foreach (HtmlElement el in els)
            {
                // El要素へのコード例
                if (el.Enabled)
                {
                    String type = el.GetAttribute("type");
                    // Button, submit, reset, image and file inputs are listed as buttons by their
                    // value, or as "<no name>".
                    if (type.Equals("button", StringComparison.OrdinalIgnoreCase) ||
                        type.Equals("submit", StringComparison.OrdinalIgnoreCase) ||
                        type.Equals("reset", StringComparison.OrdinalIgnoreCase) ||
                        type.Equals("image", StringComparison.OrdinalIgnoreCase) ||
                        type.Equals("file", StringComparison.OrdinalIgnoreCase))
                    {
                        text = el.GetAttribute("value");
                        if (text == null || text == "")
                        {
                            text = "<no name>";
                        }
                        this.listBoxButton.Items.Add(text);
                        elementButton.Add(el);
                    }
                    else if (type.Equals("radio", StringComparison.OrdinalIgnoreCase))
                    {
                        // select要素（ラジオボタン）リストに登録
                        text = el.GetAttribute("name");
                        if (text == null || text == "")
                        {
                            iChk += 1;
                            text = "ラジオボタン" + iChk.ToString();
                        }
                        // A choice is labelled "name(value)"; a radio named size with value L
                        // shows "size(L)". Unnamed ones get a number per kind.
                        text = text + "(" + el.GetAttribute("value") + ")";
                        this.listBoxSelect.Items.Add(text);
                        elementSelect.Add(el);
                    }
                    else if (type.Equals("checkbox", StringComparison.OrdinalIgnoreCase))
                    {
                        // select要素（チェックボックス）リストに登録
                        text = el.GetAttribute("name");
                        if (text == null || text == "")
                        {
                            iBtn += 1;
                            text = "チェックボックス" + iBtn.ToString();
                        }
                        text = text + "(" + el.GetAttribute("value") + ")";
                        this.listBoxSelect.Items.Add(text);
                        elementSelect.Add(el);
                    }
                    else if (type.Equals("text", StringComparison.OrdinalIgnoreCase) ||
                        type.Equals("password", StringComparison.OrdinalIgnoreCase))
                    {
                        // Text and password inputs share a running number with the textareas added
                        // later.
                        text = el.GetAttribute("name");
                        if (text == null || text == "")
                        {
                            iTxt += 1;
                            text = "文字入力" + iTxt.ToString();
                        }
                        // text要素リストに登録
                        this.listBoxText.Items.Add(text);
                        elementText.Add(el);
                    }
                }
            }

            HtmlElementCollection tals = this.document.GetElementsByTagName("textarea");
            foreach (HtmlElement tal in tals)
            {
                //TEXTAREA要素へのコード例
                if (tal.Enabled)
                {
                    // Unnamed textareas continue the numbering left by the text inputs.
                    text = tal.GetAttribute("name");
                    if (text == null || text == "")
                    {
                        iTxt += 1;
                        text = "文字入力" + iTxt.ToString();
                    }
                    //text要素リストに登録
                    this.listBoxText.Items.Add(text);
                    elementText.Add(tal);
                }
            }

            HtmlElementCollection sels = this.document.GetElementsByTagName("select");
            int chkCount = 0;
            foreach(HtmlElement sel in sels) {
                if(sel.Enabled) {
                    // Select elements follow the radio buttons and checkboxes in the choice list,
                    // with their own numbering.
                    text = sel.GetAttribute("name");
                    if(text == null || text == "") {
                        chkCount += 1;
                        text = "セレクト" + chkCount.ToString();
                    }
                    //select要素リストに登録
                    this.listBoxSelect.Items.Add(text);
                    elementSelect.Add(sel);
                }
            }

            // お気に入りは画面移動が多いので、ここでためしに１回アクセスしとく
            ListBoxInit(this.listBoxFavorites, GetMenuInfo(MenuInfo.FunctionId.Favorites));

            // メニュー一覧をSelectする
            ListBoxInit(this.listBoxSubMenu, null);
            // These lists are emptied now and filled when their menu entry is chosen.
            ListBoxInit(this.listBoxFavoritesAddFile, null);
            ListBoxInit(this.listBoxBrowserFontSize, null);
            ListBoxInit(this.listBoxBrowserZoom, null);
            ListBoxInit(this.listBoxEncode, null);
            ListBoxInit(this.listBoxFavoritesDelFile, null);

            // Rebuilt because the history, and so the Back and Forward entries, may have changed
            // with this load.
            this.topFuncList = SetListBoxTopMenu();
            // Every completed load ends on the top menu with the browser beside the menu column.
            GoTopMenu();
            this.listBoxMenu.Focus();
        }

        private void webBrowserCurWin(HtmlElement element)
        {
            // Every measurement is multiplied by the zoom rate to convert page pixels into screen
            // pixels.
            double dZoomRate = beltedexzoom.GetCurRateDouble();

            HtmlElementCollection hc = this.webBrowser1.Document.GetElementsByTagName("html");
            this.pelranixScrX = GetScrXPosition(hc, dZoomRate);
            this.pelranixScrY = GetScrYPosition(hc, dZoomRate);
            this.pelranixCurX = findPosX(element, dZoomRate);
            this.pelranixCurY = findPosY(element, dZoomRate);
            // Size is read from the document's active element, the element the caller has just
            // focused. At zoom 1.5, a 100×20 element gives a 150×30 cursor.
            this.pelranixCurW = (int)(element.Document.ActiveElement.OffsetRectangle.Width * dZoomRate);
            this.pelranixCurH = (int)(element.Document.ActiveElement.OffsetRectangle.Height * dZoomRate);
            // The cursor lands at page origin plus element offset, in screen coordinates.
            petecur.MoveCurWin(this.pelranixCurX + this.pelranixScrX, this.pelranixCurY + this.pelranixScrY, this.pelranixCurW, this.pelranixCurH);
        }

        /// <summary>
        /// 現在のIEのスクロール量X座標を取得
        /// </summary>
        /// <returns></returns>
        private int GetScrXPosition()
        {

            HtmlElementCollection hc = this.webBrowser1.Document.GetElementsByTagName("html");
            double dZoomRate = beltedexzoom.GetCurRateDouble();

            return GetScrXPosition(hc, dZoomRate);
        }

        private int GetScrXPosition(HtmlElementCollection elements, double dZoomRate)
        {

            // elements＝文字列中の先頭要素
            return this.Left + this.webBrowser1.Left + SystemInformation.FrameBorderSize.Width - (int)(elements[0].ScrollLeft * dZoomRate);
        }

        /// <summary>
        /// 現在のIEのスクロール量Y座標を取得
        /// </summary>
        /// <returns></returns>
        private int GetScrYPosition()
        {
            HtmlElementCollection hc = this.webBrowser1.Document.GetElementsByTagName("html");
            double dZoomRate = beltedexzoom.GetCurRateDouble();

            return GetScrYPosition(hc, dZoomRate);
        }

        private int GetScrYPosition(HtmlElementCollection elements, double dZoomRate)
        {
            // Screen Y of the page origin also adds the caption height, because the form's Top is
            // the outer window edge.
            return this.Top + this.webBrowser1.Top + SystemInformation.CaptionHeight + SystemInformation.FrameBorderSize.Height - (int)(elements[0].ScrollTop * dZoomRate);
        }
#endregion
        /// <summary>
        /// Delegate types used by the Invoke helpers, one for each argument shape that an
        /// indication can carry.
        /// </summary>
        private delegate void PelranixDelegateVoid();
        private delegate void PelranixDelegateBoolean(bool value);
        private delegate void PelranixDelegateInt(int value);
        private delegate void PelranixDelegateFloat(float value);
        private delegate void PelranixDelegateString(string value);
        private delegate void PelranixDelegateListUrlInfo(List<UrlInfo> value);
    }
}
