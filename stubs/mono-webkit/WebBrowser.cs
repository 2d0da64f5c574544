// Stand-in for the browser engine behind Mono's WinForms WebBrowser. With MONO_BROWSER_ENGINE=webkit
// Mono loads the assembly "mono-webkit" and creates Mono.WebKit.WebBrowser. This one loads file:
// and http: pages, parses them with HtmlAgilityPack, keeps a history, gives Mono the DOM it reads
// (Dom.cs), and shows the page's text in the control, scrolled and scaled. It runs no script. The
// members Mono's WinForms leaves unimplemented are bridged in Bridge.cs.
namespace Mono.WebKit
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Net;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using Mono.WebBrowser;
    using Mono.WebBrowser.DOM;

    public class WebBrowser : IWebBrowser, INavigation
    {
        static WebBrowser()
        {
            HtmlAgilityPack.HtmlNode.ElementsFlags.Remove("form");
            HtmlAgilityPack.HtmlNode.ElementsFlags.Remove("option");
            Bridge.Apply();
        }

        private readonly List<string> history = new List<string>();
        private int index = -1;
        private Control host;
        private PageView view;
        private Size viewSize = new Size(100, 100);
        private int zoom = 100;

        public WebBrowser()
        {
        }

        public Document Page { get; private set; }

        /// <summary>
        /// The optical zoom in percent, set through ExecWB.
        /// </summary>
        public int Zoom
        {
            get { return zoom; }
            set { zoom = value; Repaint(); }
        }

        /// <summary>
        /// The visible part of the page in page pixels.
        /// </summary>
        internal Size ViewSize
        {
            get { return new Size(viewSize.Width * 100 / zoom, viewSize.Height * 100 / zoom); }
        }

        /// <summary>
        /// The page's text as it is laid out.
        /// </summary>
        public string Text
        {
            get { return Page == null ? "" : string.Join(Environment.NewLine, Page.Lines); }
        }

        internal void Repaint()
        {
            if (view != null)
            {
                view.Invalidate();
            }
        }

        public bool Initialized { get { return true; } }
        public IWindow Window { get { return Page == null ? null : Page.Window; } }
        public IDocument Document { get { return Page; } }
        public bool Offline { get; set; }
        public INavigation Navigation { get { return this; } }

        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;

        /// <summary>
        /// Mono calls this inside the WebBrowser's constructor, with the control's window. The
        /// page view goes into that control, and the page events are posted to its thread.
        /// </summary>
        public bool Load(IntPtr handle, int width, int height)
        {
            viewSize = new Size(width, height);
            host = Control.FromHandle(handle);
            if (host == null)
            {
                return false;
            }
            view = new PageView(this);
            view.Dock = DockStyle.Fill;
            host.Controls.Add(view);
            return true;
        }

        public void Shutdown()
        {
            if (view != null)
            {
                view.Dispose();
                view = null;
            }
        }

        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }

        public void Resize(int width, int height)
        {
            viewSize = new Size(Math.Max(width, 1), Math.Max(height, 1));
            Repaint();
        }

        /// <summary>
        /// What Mono renders after a DocumentStream is set: the page at about:blank.
        /// </summary>
        public void Render(byte[] data)
        {
            Page = new Document(this, "about:blank", data, "utf-8");
        }

        public void Render(string html)
        {
            Render(Encoding.UTF8.GetBytes(html));
        }

        public void Render(string html, string uri, string contentType)
        {
            Render(html);
        }

        public void ExecuteScript(string script) { }

        public bool CanGoBack { get { return index > 0; } }
        public bool CanGoForward { get { return index < history.Count - 1; } }
        public int HistoryCount { get { return history.Count; } }

        public bool Back()
        {
            return Go(-1, true);
        }

        public bool Forward()
        {
            return Go(1, true);
        }

        public void Home()
        {
            Go(0, false);
        }

        public void Reload()
        {
            Reload(ReloadOption.None);
        }

        public void Reload(ReloadOption option)
        {
            if (index >= 0)
            {
                Open(history[index]);
            }
        }

        public void Stop() { }

        public void Go(int index)
        {
            Go(index, false);
        }

        public bool Go(int offset, bool relative)
        {
            int next = relative ? index + offset : offset;
            if (next < 0 || next >= history.Count)
            {
                return false;
            }
            index = next;
            Open(history[index]);
            return true;
        }

        void INavigation.Go(int index, bool relative)
        {
            Go(index, relative);
        }

        /// <summary>
        /// Asks the host whether a page may open in a new window; true when the host cancels it.
        /// </summary>
        internal bool NewWindowCancelled()
        {
            return CreateNewWindow != null && CreateNewWindow(this, new CreateNewWindowEventArgs(false));
        }

        public void Go(string url)
        {
            Go(url, LoadFlags.None);
        }

        public void Go(string url, LoadFlags flags)
        {
            if (index >= 0 && (flags & LoadFlags.ReplaceHistory) != 0)
            {
                history[index] = url;
            }
            else
            {
                history.RemoveRange(index + 1, history.Count - index - 1);
                history.Add(url);
                index = history.Count - 1;
            }
            Open(url);
        }

        /// <summary>
        /// Loads the page at once and raises LoadStarted, LoadCommited and LoadFinished on the UI
        /// thread after the caller has returned. A page that cannot be had is replaced by a small
        /// error page, which still completes.
        /// </summary>
        private void Open(string url)
        {
            try
            {
                Page = Fetch(url);
            }
            catch (System.Exception e)
            {
                string message = "<html><head><title>エラー</title></head><body><h1>ページを表示できません</h1><p>"
                    + WebUtility.HtmlEncode(url) + "</p><p>" + WebUtility.HtmlEncode(e.Message) + "</p></body></html>";
                Page = new Document(this, url, Encoding.UTF8.GetBytes(message), "utf-8");
            }
            host.BeginInvoke((MethodInvoker)delegate
            {
                if (LoadStarted != null)
                {
                    LoadStarted(this, new LoadStartedEventArgs(url, ""));
                }
                if (LoadCommited != null)
                {
                    LoadCommited(this, new LoadCommitedEventArgs(url));
                }
                if (LoadFinished != null)
                {
                    LoadFinished(this, new LoadFinishedEventArgs(url));
                }
            });
        }

        private Document Fetch(string url)
        {
            Uri uri = new Uri(url);
            if (uri.Scheme == "about")
            {
                return new Document(this, url, new byte[0], "utf-8");
            }
            if (uri.IsFile)
            {
                byte[] bytes = File.ReadAllBytes(uri.LocalPath);
                return new Document(this, url, bytes, Charset(null, bytes));
            }
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            request.Timeout = 10000;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (MemoryStream body = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(body);
                return new Document(this, url, body.ToArray(), Charset(response.ContentType, body.ToArray()));
            }
        }

        /// <summary>
        /// The charset from the Content-Type header, else from the page's meta tag, else utf-8.
        /// </summary>
        private static string Charset(string contentType, byte[] bytes)
        {
            string head = Encoding.ASCII.GetString(bytes, 0, Math.Min(bytes.Length, 2048));
            Match match = Regex.Match((contentType ?? "") + " " + head, @"charset\s*=\s*[""']?([\w-]+)", RegexOptions.IgnoreCase);
            if (match.Success)
            {
                try
                {
                    return Encoding.GetEncoding(match.Groups[1].Value).WebName;
                }
                catch (ArgumentException)
                {
                }
            }
            return "utf-8";
        }
    }

    /// <summary>
    /// A plain text view of the page inside the WebBrowser control, scrolled and scaled.
    /// </summary>
    public class PageView : Control
    {
        private readonly WebBrowser browser;

        public PageView(WebBrowser browser)
        {
            this.browser = browser;
            this.BackColor = Color.White;
            this.DoubleBuffered = true;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Document page = browser.Page;
            if (page == null)
            {
                return;
            }
            float scale = browser.Zoom / 100f;
            double fontScale = page.Scale;
            using (Font font = new Font(FontFamily.GenericMonospace, (float)(13 * fontScale * scale), GraphicsUnit.Pixel))
            {
                List<string> lines = page.Lines;
                for (int i = 0; i < lines.Count; i++)
                {
                    float y = (float)((Document.Margin + i * Document.LineHeight * fontScale - page.Scroll.Y) * scale);
                    if (y > -Document.LineHeight * fontScale * scale && y < Height)
                    {
                        // Each character is drawn at its cells, where the layout placed it.
                        TextElementEnumerator text = StringInfo.GetTextElementEnumerator(lines[i]);
                        for (int column = 0; text.MoveNext(); column += Document.Columns(text.GetTextElement()))
                        {
                            TextRenderer.DrawText(e.Graphics, text.GetTextElement(), font, new Point((int)((Document.Margin + column * Document.CharWidth * fontScale - page.Scroll.X) * scale), (int)y), Color.Black, TextFormatFlags.NoPadding);
                        }
                    }
                }
            }
        }
    }
}
