/*
 * Tests the two shared-memory channels and the browser form that talks through them. The channel
 * rules are checked with pairs of Quick channels on private ids. The form tests build a Browser,
 * which shows the form on a shared UI thread, records every request and answers it with
 * Program.Answer. They send commands with Send, expect "OK\n" or "NG\n", and read the form's
 * controls through Ui. The last test starts BelteDex.exe as its own process through
 * RunningBrowser, which answers the start notice itself.
 */
namespace BelteDex.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Windows.Forms;
    using Pelranix.BelteDex.ComnMem;
    using Pelranix.BelteDex.Data;
    using PelranixStandIn;
    using Xunit;

    /// <summary>
    /// The two channels between the browser and the input program, and the rules of the shared
    /// memory base they rest on.
    /// </summary>
    public class ChannelTests
    {
        /// <summary>
        /// A channel whose retries are short, for the base class's rules.
        /// </summary>
        private class Quick : Channel
        {
            /// <summary>
            /// Two retries 20 ms apart keep the give-up cases quick; the retry test's read
            /// therefore expects at least 30 ms.
            /// </summary>
            public Quick(string id)
                : base(id)
            {
                ReadRetryCount = 2;
                ReadRetryWaitTime = 20;
                WriteRetryCount = 2;
                WriteRetryWaitTime = 20;
            }

            /// <summary>
            /// Exposes the protected MemWriteRetry with a chosen retry count; the retry test passes
            /// 0 to get a write with no limit.
            /// </summary>
            public bool Write(string data, int retryCount)
            {
                return MemWriteRetry(data, retryCount, 20);
            }
        }

        /// <summary>
        /// Runs a test on the two sides of one channel, and releases both.
        /// </summary>
        private static void Pair(string id, Action<Quick, Quick> test)
        {
            // Both sides open the same id, so what one writes the other reads.
            Quick a = new Quick(id);
            Quick b = new Quick(id);
            // Initialize runs before the try, so if it fails, Finalize is never called on either
            // side.
            Assert.True(a.Initialize() && b.Initialize());
            try
            {
                test(a, b);
            }
            finally
            {
                // Runs in finally so that a failed assertion still releases the shared memory
                // before the next test opens an id.
                a.Finalize();
                b.Finalize();
            }
        }

        [Fact]
        public void RequestIsAnsweredByTheOtherSide()
        {
            // The browser's side is paired with a plain Channel playing the input program, on a
            // private id instead of MEMORY_ID.
            BrowserToPelranix browser = new BrowserToPelranix("ChannelTest");
            Channel program = new Channel("ChannelTest");
            Assert.True(browser.Initialize());
            Assert.True(program.Initialize());
            try
            {
                ManualResetEvent answered = new ManualResetEvent(false);
                // The request carries "TopPage", so the tab inside the title is removed and only
                // the tab between title and URL remains.
                browser.UrlStudy(new UrlInfo("Top\tPage", "http://localhost/"), reply => answered.Set());
                Assert.Equal("StudyUrl(TopPage\thttp://localhost/)\n", program.SyncMemReadInfinite());
                Assert.True(program.SyncMemWrite(Program.Answer("StudyUrl(TopPage\thttp://localhost/)\n")));
                // The callback firing shows that the answer written above reached the browser's
                // side.
                Assert.True(answered.WaitOne(5000));

                List<UrlInfo> candidates = null;
                answered.Reset();
                // The request asks for 100 candidates even though 0 is passed here.
                browser.UrlCandidates(0, reply =>
                {
                    // The parsed answer must list the page studied above, with the title as it was
                    // sent.
                    candidates = browser.AnalysisUrlCandidate(reply);
                    answered.Set();
                });
                string request = program.SyncMemReadInfinite();
                Assert.Equal("GetUrlCandidates(100)\n", request);
                Assert.True(program.SyncMemWrite(Program.Answer(request)));
                Assert.True(answered.WaitOne(5000));
                Assert.Equal("TopPage", candidates[0].Title);
                Assert.Equal("http://localhost/", candidates[0].Url);
            }
            finally
            {
                browser.Finalize();
                program.Finalize();
            }
        }

        [Fact]
        public void WriteClearsAStaleReplyFirst()
        {
            Pair("ClearTest", (a, b) =>
            {
                Assert.True(b.SyncMemWrite("stale\n"));
                Assert.True(a.SyncMemWrite("question\n"));
                // The stale reply was drained by a's write, so a reads nothing.
                Assert.Null(a.SyncMemRead());
                // b still receives a's question, so a's write removed only the reply waiting for
                // a.
                Assert.Equal("question\n", b.SyncMemRead());
            });
        }

        [Fact]
        public void RetriesStopAtTheirLimitsAndAtForceExit()
        {
            Pair("RetryTest", (a, b) =>
            {
                // Nothing comes, so the read gives up after its retries.
                Stopwatch watch = Stopwatch.StartNew();
                Assert.Null(a.SyncMemRead());
                // The upper bound leaves slack for a loaded machine.
                Assert.InRange(watch.ElapsedMilliseconds, 30, 2000);

                // Unread data cannot be overwritten when OverWrite is off, so the write gives up.
                a.OverWrite = false;
                // The area is empty, so the first write succeeds. The second finds "first" still
                // unread and gives up after its two retries.
                Assert.True(a.Write("first\n", 2));
                Assert.False(a.Write("second\n", 2));

                // With no limit only ForceExit ends it.
                bool result = true;
                // result starts true, so a false after Join shows that the write returned false,
                // not that it never ran.
                Thread writer = new Thread(() => result = a.Write("third\n", 0));
                writer.Start();
                // 200 ms is far longer than two 20 ms retries, so a live thread shows the write is
                // still waiting with no limit.
                Thread.Sleep(200);
                Assert.True(writer.IsAlive);
                a.ThreadExit();
                Assert.True(writer.Join(2000));
                Assert.False(result);
                // The cancelled third write left nothing behind; b still reads the first.
                Assert.Equal("first\n", b.SyncMemRead());
            });
        }

        [Fact]
        public void SuspendEndsTheEndlessRead()
        {
            Pair("SuspendTest", (a, b) =>
            {
                bool called = false;
                a.AsyncMemReadInfinite(data => called = true);
                Thread.Sleep(100);
                // After the suspend, data that arrives later is not taken by the background read.
                // The callback stays uncalled and the data waits for the synchronous read below.
                a.SuspendReadInfinite();
                Assert.True(b.SyncMemWrite("late\n"));
                Thread.Sleep(200);
                Assert.False(called);
                Assert.Equal("late\n", a.SyncMemRead());
            });
        }

        [Fact]
        public void StartAndEndNoticesCarryTheAtEndMacro()
        {
            // No using block here, because Received must be read after Dispose, which closes the
            // form and puts back the settings.
            Browser browser = new Browser();
            Assert.Equal("StartBrowser(NULL)\n", browser.Received[0]);
            Assert.Equal("OK\n", browser.Send("SetMacroAtEnd(EndMacro)"));
            browser.Dispose();
            // The end notice is the last request, with the macro named by SetMacroAtEnd on its own
            // line after it.
            Assert.Equal("EndBrowser(NULL)\nEndMacro\n", browser.Received[browser.Received.Count - 1]);
        }

        [Fact]
        public void SettingCommandsChangeScanAndFont()
        {
            using (Browser browser = new Browser())
            {
                // Each setting is checked against the text box or font it changes; the font size
                // accepts a decimal such as 12.5.
                Assert.Equal("OK\n", browser.Send("SetScanSpeed(7)"));
                Assert.Equal("OK\n", browser.Send("SetTimerSameGroup(4)"));
                Assert.Equal("OK\n", browser.Send("SetTimerWait(30)"));
                Assert.Equal("OK\n", browser.Send("SetFontSize(12.5)"));
                Assert.Equal("OK\n", browser.Send("SetBold(true)"));
                Assert.Equal("7", browser.Find<TextBox>("textScanSpeed").Text);
                Assert.Equal("4", browser.Find<TextBox>("textTimerSameGroup").Text);
                Assert.Equal("30", browser.Find<TextBox>("textTimerWait").Text);
                ListBox menu = browser.Find<ListBox>("listBoxMenu");
                Assert.Equal(12.5f, browser.Ui(() => menu.Font.Size));
                Assert.True(browser.Ui(() => menu.Font.Bold));
                // Its rows grow with the font, so the larger text does not overlap.
                Assert.True(browser.Ui(() => menu.GetItemHeight(0) >= menu.Font.Height));

                // A command whose argument cannot be read, or one the browser does not know, is
                // refused or ignored without stopping the next one.
                Assert.Equal("NG\n", browser.Send("SetScanSpeed(fast)"));
                // An unknown command is answered OK, not NG.
                Assert.Equal("OK\n", browser.Send("NoSuchCommand"));
                Assert.Equal("OK\n", browser.Send("SetScanSpeed(5)"));
                Assert.Equal("5", browser.Find<TextBox>("textScanSpeed").Text);
            }
        }

        [Fact]
        public void MoveCommandsSkipSeparatorsAndWrap()
        {
            using (Browser browser = new Browser())
            {
                ListBox menu = browser.Find<ListBox>("listBoxMenu");
                string[] items = browser.Items;
                // The test assumes the separator row has a row on each side.
                int separator = Array.IndexOf(items, "――――――");
                browser.Ui(() => menu.SelectedIndex = separator - 1);
                // Next from the row above the separator lands on the row below it, so the
                // separator is never selected; Back returns the same way.
                Assert.Equal("OK\n", browser.Send("EventNext"));
                Assert.Equal(separator + 1, browser.Ui(() => menu.SelectedIndex));
                Assert.Equal("OK\n", browser.Send("EventBack"));
                Assert.Equal(separator - 1, browser.Ui(() => menu.SelectedIndex));

                // The selection wraps both ways: Back from row 0 goes to the last row, and Next
                // from the last row goes to row 0.
                browser.Ui(() => menu.SelectedIndex = 0);
                Assert.Equal("OK\n", browser.Send("EventBack"));
                Assert.Equal(items.Length - 1, browser.Ui(() => menu.SelectedIndex));
                Assert.Equal("OK\n", browser.Send("EventNext"));
                Assert.Equal(0, browser.Ui(() => menu.SelectedIndex));

                // Click confirms the row: the link list opens; GoTopMenu comes back.
                Assert.Equal("OK\n", browser.Send("EventClick"));
                Assert.Equal("listBoxLink", browser.Shown.Name);
                Assert.Equal("OK\n", browser.Send("GoTopMenu"));
                Assert.Equal("listBoxMenu", browser.Shown.Name);
            }
        }

        [Fact]
        public void ScanStartsAndStops()
        {
            using (Browser browser = new Browser())
            {
                Assert.Equal("OK\n", browser.Send("SetScanSpeed(1)"));
                Assert.Equal("OK\n", browser.Send("StartScan"));
                // The form is activated after StartScan; the test then waits for the selection to
                // leave its starting row.
                browser.Ui(() => browser.Form.Activate());
                ListBox menu = browser.Find<ListBox>("listBoxMenu");
                int start = browser.Ui(() => menu.SelectedIndex);
                Browser.WaitFor(() => browser.Ui(() => menu.SelectedIndex) != start);
                Assert.Equal("OK\n", browser.Send("StopScan"));
                // The row is read right after StopScan and must still be the same 500 ms later.
                int stopped = browser.Ui(() => menu.SelectedIndex);
                Thread.Sleep(500);
                Assert.Equal(stopped, browser.Ui(() => menu.SelectedIndex));
            }
        }

        [Fact]
        public void UrlCandidatesListTheStudiedPagesNewestFirst()
        {
            // Page uses the file name as the title, so each StudyUrl request carries the file
            // name, a tab and the file: URL.
            string first = Browser.Page("study1.html", "<a href=\"study2.html\">next</a>");
            string second = Browser.Page("study2.html", "<a href=\"study1.html\">back</a>");
            using (Browser browser = new Browser())
            {
                browser.Open(first);
                // Opens the link list, then follows the link on the first page.
                browser.Choose("リンク");
                browser.Choose("next");
                Browser.WaitFor(() => browser.Received.Contains("StudyUrl(study2.html\t" + second + ")\n"));
                browser.Choose("リンク");
                browser.Choose("back");
                Browser.WaitFor(() => browser.Received.Contains("StudyUrl(study1.html\t" + first + ")\n"));
                // The browser takes the answer on its next 100 ms read poll. A request sent before
                // that shares the area with it, and one of the two answers goes to the other thread.
                Thread.Sleep(500);
                // The candidate list starts with the back-to-menu row, then study1, visited last,
                // before study2.
                browser.Choose("URL候補");
                Browser.WaitFor(() => browser.Items.Length >= 3);
                Assert.Equal(new[] { "メニューに戻る", "study1.html", "study2.html" }, browser.Items.Take(3));
                // Choosing a candidate loads that page.
                browser.Choose("study2.html");
                Browser.WaitFor(() => browser.Address == second);
            }
        }

        [Fact]
        public void PelranixScanHandsTheScreenToTheInputProgram()
        {
            using (Browser browser = new Browser())
            {
                // Choosing the screen scan sends SuspendBrowser and moves the page to the left
                // edge.
                browser.Choose("画面スキャン");
                Browser.WaitFor(() => browser.Received.Contains("SuspendBrowser(NULL)\n"));
                WebBrowser web = browser.Web;
                Assert.Equal(0, browser.Ui(() => web.Left));
            }
        }

        [Fact]
        public void DebugPanelButtonsSendTheirRequests()
        {
            using (Browser browser = new Browser())
            {
                // Ctrl+` shows the debug panel above the address label, the lists and the page.
                MethodInfo keyDown = browser.Form.GetType().GetMethod("BelteDexMainForm_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                Action toggle = () => keyDown.Invoke(browser.Form, new object[] { browser.Form, new KeyEventArgs(Keys.Control | Keys.Oemtilde) });
                browser.Ui(toggle);
                Panel panel = browser.Find<Panel>("panelDebug");
                Assert.True(browser.Ui(() => panel.Visible));
                // No other control directly on the form overlaps the shown panel.
                Assert.Empty(browser.Ui(() => browser.Form.Controls.Cast<Control>().Where(c => c != panel && c.Bounds.IntersectsWith(panel.Bounds)).Select(c => c.Name).ToList()));
                ComboBox keyboard = browser.Find<ComboBox>("cmbKeyboard");
                // Each request below carries the file name of the keyboard at index 2.
                browser.Ui(() => keyboard.SelectedIndex = 2);
                string[,] buttons = { { "btnStartBrowser", "StartBrowser(ひらがな.cfg)\n" }, { "btnCfgChange", "LoadCfgNc(ひらがな.cfg)\n" }, { "btnEndBrowser", "EndBrowser(ひらがな.cfg)\n" } };
                for (int i = 0; i < buttons.GetLength(0); i++)
                {
                    Button button = browser.Find<Button>(buttons[i, 0]);
                    browser.Ui(() => button.PerformClick());
                    // WaitFor finishes within each pass of the loop, so the lambda reads the
                    // current i.
                    Browser.WaitFor(() => browser.Received.Contains(buttons[i, 1]));
                }

                // Ctrl+` again hides it and puts the label back at the top.
                browser.Ui(toggle);
                Label label = browser.Find<Label>("urlLabel");
                // A Top of 0 shows that the label is back above the lists once the panel is
                // hidden.
                Assert.Equal(0, browser.Ui(() => label.Top));
            }
        }

        [Fact]
        public void ExitCommandEndsTheProgram()
        {
            using (RunningBrowser browser = new RunningBrowser())
            {
                // The reply OK comes before the process ends. If the process has not exited,
                // Dispose kills it.
                Assert.Equal("OK\n", browser.Send("Exit"));
                Assert.True(browser.Process.WaitForExit(15000));
            }
        }
    }
}
