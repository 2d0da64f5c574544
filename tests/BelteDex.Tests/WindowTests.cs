namespace BelteDex.Tests
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using global::BelteDex.部品;
    using Pelranix.BelteDex;
    using Xunit;

    /// <summary>
    /// The jobs that go through user32: the cursor frame and task switching.
    /// </summary>
    public class WindowTests
    {
        [Fact]
        public void CursorFrameFollowsTheChosenElementAndParks()
        {
            string url = Browser.Page("frame.html", "<p>text</p><p><a href=\"x.html\">framed link</a></p>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                browser.Choose("リンク");
                Assert.Equal("OK\n", browser.Send("EventNext"));
                Assert.Equal("framed link", browser.Selected);
                BelteDexMainForm form = browser.Form;
                Assert.True(form.petecur.VisibleFlag);
                Point expected = new Point(form.pelranixCurX + form.pelranixScrX, form.pelranixCurY + form.pelranixScrY);
                // The element sits one line down in the page, 8 px in from its margin.
                Assert.Equal(8, form.pelranixCurX);
                Assert.Equal(24, form.pelranixCurY);
                Browser.WaitFor(() => browser.Ui(() => form.petecur.Location) == expected);

                // Another window taking the focus parks the frame.
                Form other = browser.Ui(() => new Form());
                browser.Ui(() =>
                {
                    other.Show();
                    other.Activate();
                });
                Browser.WaitFor(() => !form.petecur.VisibleFlag);
                Browser.WaitFor(() => browser.Ui(() => form.petecur.Location) == new Point(10, 10));
                browser.Ui(() => other.Close());
            }
        }

        /// <summary>
        /// Whether the first window is above the second in the task list, which is in stacking
        /// order from the top.
        /// </summary>
        private static bool Above(string upper, string lower)
        {
            List<string> titles = new BelteDexProcess().GetProcessList().Select(p => p.title).ToList();
            return titles.Contains(upper) && titles.IndexOf(upper) < titles.IndexOf(lower);
        }

        [Fact]
        public void TaskChangeListsOtherWindowsAndBringsTheChosenOneForward()
        {
            using (Process other = Process.Start("xmessage", "-geometry +300+300 other program"))
            {
                try
                {
                    Browser.WaitFor(() => new BelteDexProcess().GetProcessList().Any(p => p.title == "xmessage"));
                    using (Browser browser = new Browser())
                    {
                        browser.Open(Browser.Page("tasks.html", ""));
                        Browser.WaitFor(() => Above("tasks.html", "xmessage"));
                        browser.Choose("その他");
                        browser.Choose("タスク切り替え");
                        Assert.Contains("xmessage", browser.Items);
                        browser.Choose("xmessage");
                        Browser.WaitFor(() => browser.Received.Contains("SuspendBrowser(NULL)\n"));
                        Browser.WaitFor(() => Above("xmessage", "tasks.html"));
                    }
                }
                finally
                {
                    other.Kill();
                }
            }
        }
    }
}
