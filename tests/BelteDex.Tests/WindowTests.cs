/*
 * Two xUnit tests drive a real BelteDexMainForm through the Browser harness, sending commands over
 * the command channel and reading the form's state on its UI thread. The first opens a local page,
 * moves the scan onto a link, and checks where the cursor frame lands, how it paints, and that it
 * parks when another window takes the focus. The second starts a minimized xmessage, lists tasks
 * through the form's menus, and checks that choosing it restores that window and sends a suspend
 * request.
 */
namespace BelteDex.Tests
{
    using System;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Runtime.InteropServices;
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
            // The link is in the second paragraph, so it sits one line below the first in the
            // page.
            string url = Browser.Page("frame.html", "<p>text</p><p><a href=\"x.html\">framed link</a></p>");
            using (Browser browser = new Browser())
            {
                browser.Open(url);
                // After this row is confirmed, EventNext moves the scan to the page's first link,
                // which the shown list then reports as selected.
                browser.Choose("リンク");
                Assert.Equal("OK\n", browser.Send("EventNext"));
                Assert.Equal("framed link", browser.Selected);
                BelteDexMainForm form = browser.Form;
                Assert.True(form.petecur.VisibleFlag);
                // The frame's screen point is the element's page position plus the stored
                // scroll-and-screen offset; the check below requires it to match the web control's
                // client point (8, 24) mapped to the screen.
                Point expected = new Point(form.pelranixCurX + form.pelranixScrX, form.pelranixCurY + form.pelranixScrY);
                // The element sits one line down in the page, 8 px in from its margin, and the frame
                // lands on it on the screen.
                Assert.Equal(8, form.pelranixCurX);
                Assert.Equal(24, form.pelranixCurY);
                Assert.Equal(browser.Ui(() => form.Controls.OfType<WebBrowser>().Single().PointToScreen(new Point(8, 24))), expected);
                // Polled rather than asserted once, since the frame may still be moving after the
                // command's reply.
                Browser.WaitFor(() => browser.Ui(() => form.petecur.Location) == expected);
                // Painting part of the frame, as when another window uncovers it, keeps its edges
                // at the window's sides.
                Size size = browser.Ui(() => form.petecur.ClientSize);
                using (Bitmap bitmap = new Bitmap(size.Width, size.Height))
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    // The clip rectangle leaves out pixel (0, 0), yet the test expects the magenta
                    // edge there while (4, 4) inside stays black.
                    browser.Ui(() => form.petecur.CurWinPaint(new PaintEventArgs(graphics, new Rectangle(4, 4, 8, 8))));
                    Assert.Equal(Color.FromArgb(255, 0, 255).ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
                    Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(4, 4).ToArgb());
                }

                // Another window taking the focus parks the frame.
                Form other = browser.Ui(() => new Form());
                browser.Ui(() =>
                {
                    other.Show();
                    other.Activate();
                });
                Browser.WaitFor(() => !form.petecur.VisibleFlag);
                // A parked frame is hidden and moved to (10, 10).
                Browser.WaitFor(() => browser.Ui(() => form.petecur.Location) == new Point(10, 10));
                browser.Ui(() => other.Close());
            }
        }

        [DllImport("user32.dll")]
        private static extern bool IsIconic(IntPtr hWnd);

        [Fact]
        public void TaskChangeListsOnlyOtherProgramsAndRestoresAMinimizedOne()
        {
            using (Process other = Process.Start("xmessage", "-iconic -geometry +300+300 other program"))
            {
                try
                {
                    // Polled because the window may not be listed yet just after the process
                    // starts; -iconic makes it start minimized, which IsIconic confirms.
                    Browser.WaitFor(() => new BelteDexProcess().GetProcessList().Any(p => p.title == "xmessage"));
                    IntPtr minimized = new BelteDexProcess().GetProcessList().First(p => p.title == "xmessage").MainWindowHandle;
                    Assert.True(IsIconic(minimized));
                    using (Browser browser = new Browser())
                    {
                        browser.Open(Browser.Page("tasks.html", ""));
                        // The browser must hold the activation first so that losing it later is
                        // observable.
                        Browser.WaitFor(() => browser.Ui(() => Form.ActiveForm) == browser.Form);
                        browser.Choose("その他");
                        browser.Choose("タスク切り替え");
                        // The browser's own windows are left out.
                        Assert.Equal(new[] { "メニューに戻る", "その他に戻る", "xmessage" }, browser.Items);
                        browser.Choose("xmessage");
                        // Choosing another program tells the input program to suspend the browser
                        // over the request channel.
                        Browser.WaitFor(() => browser.Received.Contains("SuspendBrowser(NULL)\n"));
                        // It is restored and takes the activation from the browser.
                        Browser.WaitFor(() => !IsIconic(minimized) && browser.Ui(() => Form.ActiveForm) == null);
                    }
                }
                finally
                {
                    // Killed in finally so xmessage does not outlive a failed assertion.
                    other.Kill();
                }
            }
        }
    }
}
