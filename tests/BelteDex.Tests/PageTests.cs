/*
 * Each test writes small HTML pages, opens them in a Browser helper and drives the program's list
 * menus by choosing rows by their label. Choose picks a row in the list now shown, so a test first
 * chooses the menu row that opens the list it needs. Results are checked through the form, the
 * WinForms WebBrowser document, the engine object behind it, the saved settings or the messages
 * the program sent. Navigation results and messages are awaited with WaitFor, while control state
 * is read through Ui, which hands back the lambda's value.
 */
namespace BelteDex.Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using Pelranix.BelteDex.parts;
    using Xunit;

    /// <summary>
    /// The page jobs, through BelteDexMainForm with the stand-in engine, on pages the tests write.
    /// </summary>
    public class PageTests
    {
        /// <summary>
        /// Reads the private instance field "webHost" of WebBrowserBase by reflection to reach the
        /// engine object behind browser.Web; if the field is absent GetField returns null and
        /// GetValue throws, and an engine of another type fails the cast.
        /// </summary>
        private static Mono.WebKit.WebBrowser Engine(Browser browser)
        {
            FieldInfo webHost = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
            return (Mono.WebKit.WebBrowser)webHost.GetValue(browser.Web);
        }

        [Fact]
        public void PageLoadsWithTitleAndAddress()
        {
            // Page returns the page's address; the form title is expected to match the file name
            // given here.
            string url = Browser.Page("title.html", "<p>hello</p>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                Assert.Equal("title.html", browser.Ui(() => browser.Form.Text));
            }
        }

        [Fact]
        public void FollowingALinkSendsTheUrlStudy()
        {
            string target = Browser.Page("target.html", "<p>target</p>");
            // Three links: plain text, an image with alt text and an image without it, so each way
            // a link row gets its label is covered.
            string url = Browser.Page("links.html", "<a href=\"target.html\">Go there</a> <a href=\"x.html\"><img alt=\"picture\"></a> <a href=\"y.html\"><img></a>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("リンク");
                // The return row comes first, then the links in page order; the image without alt
                // text gets a numbered label instead.
                Assert.Equal(new[] { "メニューに戻る", "Go there", "picture", "<IMG 1>" }, browser.Items);
                browser.Choose("Go there");
                Browser.WaitFor(() => browser.Address == target);
                // Following a link sends "StudyUrl(" with the title, a tab and the address, then
                // ")" and a newline; the title here is again the file name.
                Browser.WaitFor(() => browser.Received.Contains("StudyUrl(target.html\t" + target + ")\n"));

                // A link that names another window opens its address here.
                browser.Open(Browser.Page("window.html", "<a href=\"target.html\" target=\"other\">New window</a>"));
                browser.Choose("リンク");
                browser.Choose("New window");
                // The target window name does not send the page elsewhere: this same view lands on
                // target.html.
                Browser.WaitFor(() => browser.Address == target);
            }
        }

        [Fact]
        public void ButtonSubmitsItsForm()
        {
            string target = Browser.Page("submitted.html", "");
            // The disabled button is on the page to show that it is left out of the button list.
            string url = Browser.Page("form.html", "<form action=\"submitted.html\"><input name=\"q\" value=\"abc\"><input type=\"submit\" value=\"送信\"><input type=\"button\" disabled value=\"off\"></form>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("ボタン");
                // Only the enabled submit button is listed.
                Assert.Equal(new[] { "メニューに戻る", "送信" }, browser.Items);
                browser.Choose("送信");
                // The form has no method, so it submits by GET and the field arrives as the query
                // string q=abc.
                Browser.WaitFor(() => browser.Address == target + "?q=abc");
            }
        }

        [Fact]
        public void ChoicesSetRadioCheckboxAndSelectOption()
        {
            string url = Browser.Page("choices.html", "<form><input type=\"radio\" name=\"size\" value=\"S\"><input type=\"radio\" name=\"size\" value=\"M\" checked>"
                + "<input type=\"checkbox\" name=\"opt\" value=\"1\"><select name=\"color\"><option>赤</option><option selected>青</option></select></form>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("選択項目");
                // Radio buttons and checkboxes are labelled name(value) and the select by its
                // name, in page order.
                Assert.Equal(new[] { "メニューに戻る", "size(S)", "size(M)", "opt(1)", "color" }, browser.Items);

                browser.Choose("size(S)");
                // Attribute reads the element at that index among the tags of that name; choosing
                // S checks input 0 and clears M, input 1, as in a radio group.
                Assert.Equal("true", browser.Attribute("input", 0, "checked"));
                Assert.Equal("false", browser.Attribute("input", 1, "checked"));
                // After a radio choice the view goes back to the main menu list.
                Assert.Equal("listBoxMenu", browser.Shown.Name);

                browser.Choose("選択項目");
                browser.Choose("opt(1)");
                Assert.Equal("true", browser.Attribute("input", 2, "checked"));
                // A checkbox keeps its list open.
                Assert.Equal("listBoxSelect", browser.Shown.Name);

                browser.Choose("color");
                // Opening a select lists two return rows before its options: one to the main menu
                // and one back to the choices list.
                Assert.Equal(new[] { "メニューに戻る", "選択項目に戻る", "赤", "青" }, browser.Items);
                browser.Choose("赤");
                Assert.Equal("true", browser.Attribute("option", 0, "selected"));
                Assert.Equal("false", browser.Attribute("option", 1, "selected"));
                // Choosing an option selects it, clears the one selected before and goes back to
                // the main menu.
                Assert.Equal("listBoxMenu", browser.Shown.Name);
            }
        }

        [Fact]
        public void SelectReturnPutsBackTheSelectedOption()
        {
            // The first select has no options and only gets its numbered label; the second starts
            // with its second option selected.
            string url = Browser.Page("select.html", "<select></select><select><option>一</option><option selected>二</option><option>三</option></select>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("選択項目");
                // A select without options lists only the return rows, and they work.
                browser.Choose("セレクト1");
                Assert.Equal(new[] { "メニューに戻る", "選択項目に戻る" }, browser.Items);
                browser.Choose("選択項目に戻る");
                browser.Choose("セレクト2");
                // The list is kept so its index can be set directly, the way scanning moves it,
                // without choosing a row.
                ListBox list = browser.Shown;
                // Scanning onto an option previews it.
                browser.Ui(() => list.SelectedIndex = 4);
                Assert.Equal("true", browser.Attribute("option", 2, "selected"));
                browser.Choose("選択項目に戻る");
                Assert.Equal("listBoxSelect", browser.Shown.Name);
                // Leaving through the select's return row puts the selection back on option 1, the
                // one selected before the preview, and shows the choices list again.
                Assert.Equal("true", browser.Attribute("option", 1, "selected"));
                Assert.Equal("false", browser.Attribute("option", 2, "selected"));
            }
        }

        [Fact]
        public void TextInputTakesTheTypedTextAndEnterSubmitsItsForm()
        {
            string next = Browser.Page("next.html", "");
            string url = Browser.Page("text.html", "<form action=\"next.html\"><p>name</p><input type=\"text\" name=\"q\"><textarea></textarea>"
                + "<select name=\"s\"><option value=\"a\">A</option><option value=\"b\">B</option></select></form>");
            using (Browser browser = new Browser())
            {
                // Registers the macros sent when text entry starts and ends; the program answers
                // each command with "OK\n".
                Assert.Equal("OK\n", browser.Send("SetMacroAtInput(InputMacro)"));
                Assert.Equal("OK\n", browser.Send("SetMacroAtInputEnd(InputEndMacro)"));
                browser.Open(url);
                browser.Choose("文字入力");
                // The named input is listed by its name; the textarea has none and gets a numbered
                // label.
                Assert.Equal(new[] { "メニューに戻る", "q", "文字入力1" }, browser.Items);
                browser.Choose("q");
                // Choosing a text field sends the suspend message followed by the input macro.
                Browser.WaitFor(() => browser.Received.Contains("SuspendBrowser(NULL)\nInputMacro\n"));
                WebBrowser web = browser.Web;
                // During typing the web view sits at Left 0; once entry ends it is expected back
                // at 271.
                Assert.Equal(0, browser.Ui(() => web.Left));

                // The keys go to the focused field, and the view shows its value.
                browser.Ui(() => SendKeys.SendWait("hellx{BACKSPACE}o"));
                // The engine's text shows the focused field's value in square brackets.
                Browser.WaitFor(() => browser.Ui(() => Engine(browser).Text).Contains("[hello]"));

                // Enter submits the form, with the select's first option, and the next page brings
                // the browser back.
                browser.Ui(() => SendKeys.SendWait("{ENTER}"));
                // With no option marked selected, the select submits its first value, a.
                Browser.WaitFor(() => browser.Address == next + "?q=hello&s=a");
                // Loading the next page ends text entry: the restart message and the end macro are
                // sent.
                Browser.WaitFor(() => browser.Received.Contains("RestartBrowser(NULL)\nInputEndMacro\n"));
                Browser.WaitFor(() => browser.Ui(() => web.Left) == 271);
            }
        }

        [Fact]
        public void FontSizeChangesTheBodyStyleAndIsSaved()
        {
            string url = Browser.Page("font.html", "<p>text</p>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("その他");
                browser.Choose("文字サイズ");
                // The star marks the current size, Auto at the start; the other items begin with a
                // full-width space.
                Assert.Equal(new[] { "メニューに戻る", "その他に戻る", "＊自動", "　最大", "　大", "　中", "　小", "　最小" }, browser.Items);
                browser.Choose("　大");
                WebBrowser web = browser.Web;
                // Choosing a size writes a font-size rule into the body's inline style.
                Assert.Equal("font-size:large;", browser.Ui(() => web.Document.Body.Style));
                // The saved setting is the label without its marker.
                Assert.Equal("大", Browser.Setting("Configuration.BrowserFontSize"));
            }
        }

        [Fact]
        public void ZoomScalesTheViewAndIsSaved()
        {
            string url = Browser.Page("zoom.html", "<p>text</p>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("その他");
                browser.Choose("表示倍率");
                browser.Choose("　150%");
                // The engine's zoom becomes the chosen percent, and the setting keeps the label
                // text without its marker.
                Assert.Equal(150, Engine(browser).Zoom);
                Assert.Equal("150%", Browser.Setting("Configuration.BrowserZoom"));
            }
        }

        [Fact]
        public void FavoritesAddListOpenAndDelete()
        {
            string url = Browser.Page("favorite.html", "<p>keep me</p>");
            string other = Browser.Page("other.html", "");
            // The favorite's file name is the page title plus ".url"; deleting it first means the
            // existence check proves this add.
            string file = Path.Combine(PelranixFavorites.GetFavoritesPath(), "favorite.html.url");
            File.Delete(file);
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("お気に入りに登録");
                browser.Choose("ここに登録");
                Assert.True(File.Exists(file));

                // Opening another page first makes the later navigation back to url observable.
                browser.Open(other);
                browser.Choose("お気に入り");
                browser.Choose("favorite.html");
                Browser.WaitFor(() => browser.Address == url);
                Browser.WaitFor(() => browser.Received.Contains("StudyUrl(favorite.html\t" + url + ")\n"));

                browser.Choose("お気に入りを削除");
                // The delete list shows the same titles; choosing one removes its file.
                browser.Choose("favorite.html");
                Assert.False(File.Exists(file));
            }
        }

        [Fact]
        public void BackForwardAndReload()
        {
            string first = Browser.Page("first.html", "");
            string second = Browser.Page("second.html", "");
            using (Browser browser = new Browser())
            {
                browser.Open(first);
                // With no forward history the forward row is not offered.
                Assert.DoesNotContain("進む", browser.Items);
                browser.Open(second);
                browser.Choose("戻る");
                Browser.WaitFor(() => browser.Address == first);
                browser.Choose("進む");
                Browser.WaitFor(() => browser.Address == second);

                // The page file on disk gets a new title, so the reload can be seen in the form
                // title.
                File.WriteAllText(new Uri(second).LocalPath, "<html><head><title>changed</title></head><body></body></html>");
                browser.Choose("再読み込み");
                Browser.WaitFor(() => browser.Ui(() => browser.Form.Text) == "changed");
            }
        }

        [Fact]
        public void PageScrollsUpDownLeftAndRight()
        {
            // Two hundred paragraphs of 400 characters make the page taller and wider than the
            // view, so it can scroll in all four directions.
            string url = Browser.Page("long.html", string.Concat(Enumerable.Repeat("<p>" + new string('x', 400) + "</p>", 200)));
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                WebBrowser web = browser.Web;
                Func<HtmlElement> html = () => web.Document.GetElementsByTagName("html")[0];
                browser.Choose("下へスクロール");
                browser.Choose("下へスクロール");
                // Each scroll step moves 50 pixels: two steps down give 100, one step up leaves
                // 50.
                Assert.Equal(100, browser.Ui(() => html().ScrollTop));
                browser.Choose("上へスクロール");
                Assert.Equal(50, browser.Ui(() => html().ScrollTop));
                browser.Choose("右へスクロール");
                Assert.Equal(50, browser.Ui(() => html().ScrollLeft));
                browser.Choose("左へスクロール");
                browser.Choose("左へスクロール");
                // Two steps left from 50 reach 0; the second stops at the edge instead of going
                // below it.
                Assert.Equal(0, browser.Ui(() => html().ScrollLeft));
            }
        }

        [Fact]
        public void CopyUrlPutsTheAddressOnTheClipboard()
        {
            string url = Browser.Page("copy.html", "");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("URLをコピー");
                // The copied text is the page address exactly as Page returned it.
                Assert.Equal(url, browser.Ui(() => Clipboard.GetText()));
            }
        }

        [Fact]
        public void PrintWritesThePageText()
        {
            // Printing writes the page text to this file in the base directory; deleting it first
            // means only this print can make the check pass.
            string printed = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BelteDexPrint.txt");
            File.Delete(printed);
            string url = Browser.Page("print.html", "<h1>Printed heading</h1>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("印刷");
                Assert.Contains("Printed heading", File.ReadAllText(printed));
            }
        }
    }
}
