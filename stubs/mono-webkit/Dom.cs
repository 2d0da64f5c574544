// Part of the renderer stand-in (see WebBrowser.cs): the DOM that Mono's HtmlDocument and
// HtmlElement reach, built over HtmlAgilityPack, with a plain line layout for the offsets.
namespace Mono.WebKit
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using HtmlAgilityPack;
    using Mono.WebBrowser.DOM;

    /// <summary>
    /// A snapshot list of elements; Mono's wrappers only enumerate it.
    /// </summary>
    public class ElementList : ArrayList, IElementCollection
    {
        public ElementList(IEnumerable<Element> elements)
        {
            foreach (Element element in elements)
            {
                Add(element);
            }
        }

        IElement IElementCollection.this[int index]
        {
            get { return (IElement)base[index]; }
            set { base[index] = value; }
        }

        INode INodeList.this[int index]
        {
            get { return (INode)base[index]; }
            set { base[index] = value; }
        }
    }

    /// <summary>
    /// What the page elements share: the events Mono subscribes to and the members it never calls.
    /// </summary>
    public abstract class Node : INode
    {
        /// <summary>
        /// Only Click and OnFocus are ever raised in this stub, by DoClick and Focus. A browser
        /// engine raises the others on mouse and key input, but here they never fire.
        /// </summary>
        public event NodeEventHandler Click, DoubleClick, KeyDown, KeyPress, KeyUp, MouseDown, MouseEnter, MouseLeave, MouseMove, MouseOver, MouseUp, OnFocus, OnBlur;

        protected void RaiseFocus()
        {
            if (OnFocus != null)
            {
                OnFocus(this, new NodeEventArgs(this));
            }
        }

        protected void RaiseClick()
        {
            if (Click != null)
            {
                Click(this, new NodeEventArgs(this));
            }
        }

        public virtual IAttributeCollection Attributes { get { return null; } }
        public virtual INodeList ChildNodes { get { return null; } }
        public virtual INode FirstChild { get { return null; } }
        public virtual INode LastChild { get { return null; } }
        public virtual string LocalName { get { return ""; } }
        public virtual INode Next { get { return null; } }
        public abstract IDocument Owner { get; }
        public virtual INode Parent { get { return null; } }
        public virtual INode Previous { get { return null; } }
        public abstract NodeType Type { get; }
        public virtual string Value { get { return null; } set { } }
        public IntPtr AccessibleObject { get { return IntPtr.Zero; } }

        /// <summary>
        /// These throw NotSupportedException, so the tree cannot be changed through them, where a
        /// browser DOM inserts, replaces, removes or appends the child.
        /// </summary>
        public INode InsertBefore(INode newChild, INode refChild) { throw new NotSupportedException(); }
        public INode ReplaceChild(INode newChild, INode oldChild) { throw new NotSupportedException(); }
        public INode RemoveChild(INode child) { throw new NotSupportedException(); }
        public INode AppendChild(INode child) { throw new NotSupportedException(); }
        /// <summary>
        /// Events named by a string are neither fired nor attached here; these return without doing
        /// anything, unlike a browser DOM, which runs or registers the handler.
        /// </summary>
        public void FireEvent(string eventName) { }
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void AttachEventHandler(string eventName, Delegate handler) { }
        public void DetachEventHandler(string eventName, Delegate handler) { }
    }

    /// <summary>
    /// One element of the page. Each HtmlNode has one wrapper, so equality is identity.
    /// </summary>
    public class Element : Node, IElement
    {
        private static readonly string[] BooleanAttributes = { "selected", "multiple", "checked", "disabled" };

        private readonly Document document;
        internal readonly HtmlNode node;

        internal Element(Document document, HtmlNode node)
        {
            this.document = document;
            this.node = node;
        }

        public override IDocument Owner { get { return document; } }
        public override NodeType Type { get { return NodeType.Element; } }
        public override string LocalName { get { return node.Name; } }
        public override INode Parent { get { return document.Wrap(node.ParentNode); } }
        public override INode FirstChild { get { return document.Wrap(node.ChildNodes.FirstOrDefault(n => n.NodeType == HtmlNodeType.Element)); } }
        public override INode Next
        {
            get
            {
                HtmlNode next = node.NextSibling;
                while (next != null && next.NodeType != HtmlNodeType.Element)
                {
                    next = next.NextSibling;
                }
                return document.Wrap(next);
            }
        }

        public IElementCollection All { get { return document.List(node.Descendants()); } }
        public IElementCollection Children { get { return document.List(node.ChildNodes); } }
        public string TagName { get { return node.Name.ToUpperInvariant(); } }

        private Rectangle Box { get { return document.BoxOf(node); } }
        public int OffsetLeft { get { return Box.Left; } }
        public int OffsetTop { get { return Box.Top; } }
        public int OffsetWidth { get { return Box.Width; } }
        public int OffsetHeight { get { return Box.Height; } }

        /// <summary>
        /// Elements in the body are placed relative to it; the body and the html element have none.
        /// </summary>
        public IElement OffsetParent
        {
            get
            {
                if (node.Name == "body" || node.Name == "html")
                {
                    return null;
                }
                return (IElement)document.Wrap(node.OwnerDocument.DocumentNode.SelectSingleNode("//body"));
            }
        }

        public int ClientWidth { get { return node.Name == "html" ? document.ViewSize.Width : Box.Width; } }
        public int ClientHeight { get { return node.Name == "html" ? document.ViewSize.Height : Box.Height; } }
        public int ScrollWidth { get { return node.Name == "html" ? document.ContentSize.Width : Box.Width; } }
        public int ScrollHeight { get { return node.Name == "html" ? document.ContentSize.Height : Box.Height; } }

        /// <summary>
        /// The page scrolls as a whole, through the html element.
        /// </summary>
        public int ScrollLeft
        {
            get { return node.Name == "html" ? document.Scroll.X : 0; }
            set { if (node.Name == "html") document.ScrollTo(value, document.Scroll.Y); }
        }

        public int ScrollTop
        {
            get { return node.Name == "html" ? document.Scroll.Y : 0; }
            set { if (node.Name == "html") document.ScrollTo(document.Scroll.X, value); }
        }

        /// <summary>
        /// The element's text with its white space folded, or null when it has none.
        /// </summary>
        public string InnerText
        {
            get
            {
                string text = Document.Fold(node.InnerText);
                return text == "" ? null : text;
            }
            set { node.InnerHtml = HtmlDocument.HtmlEncode(value); document.Changed(); }
        }

        public string InnerHTML
        {
            get { return node.InnerHtml; }
            set { node.InnerHtml = value; document.Changed(); }
        }

        public string OuterText { get { return InnerText; } set { InnerText = value; } }
        /// <summary>
        /// Setting OuterHTML is ignored here, where a browser replaces the element with the new
        /// markup.
        /// </summary>
        public string OuterHTML { get { return node.OuterHtml; } set { } }

        public string Style
        {
            get
            {
                string style = node.GetAttributeValue("style", "");
                return style == "" ? null : style;
            }
            set { SetAttribute("style", value); }
        }

        public int TabIndex { get { return node.GetAttributeValue("tabindex", 0); } set { SetAttribute("tabindex", value.ToString()); } }
        public bool Disabled { get { return node.Attributes.Contains("disabled"); } set { SetAttribute("disabled", value ? "true" : ""); } }
        public System.IO.Stream ContentStream { get { return null; } }

        public IElement AppendChild(IElement child) { throw new NotSupportedException(); }

        public void Blur()
        {
            if (document.Active == this)
            {
                document.Active = null;
            }
        }

        public void Focus()
        {
            document.Active = this;
            ScrollIntoView(true);
            RaiseFocus();
        }

        public bool HasAttribute(string name)
        {
            return node.Attributes.Contains(name);
        }

        /// <summary>
        /// Answers the way IE's getAttribute does: an input's type defaults to "text", a select's
        /// type is "select-one" or "select-multiple", boolean attributes are "true" or "false", and a
        /// missing attribute is "".
        /// </summary>
        public string GetAttribute(string name)
        {
            name = name.ToLowerInvariant();
            if (name == "type" && node.Name == "select")
            {
                return node.Attributes.Contains("multiple") ? "select-multiple" : "select-one";
            }
            if (name == "type" && (node.Name == "input" || node.Name == "button") && !node.Attributes.Contains("type"))
            {
                return node.Name == "input" ? "text" : "submit";
            }
            if (BooleanAttributes.Contains(name))
            {
                return node.Attributes.Contains(name) ? "true" : "false";
            }
            return HtmlEntity.DeEntitize(node.GetAttributeValue(name, ""));
        }

        /// <summary>
        /// A boolean attribute is removed by "" or "false". Selecting an option of a single select
        /// clears the others, as IE's selected property does.
        /// </summary>
        public void SetAttribute(string name, string value)
        {
            name = name.ToLowerInvariant();
            if (BooleanAttributes.Contains(name))
            {
                bool on = value != null && value != "" && !value.Equals("false", StringComparison.OrdinalIgnoreCase);
                if (!on)
                {
                    node.Attributes.Remove(name);
                    document.Changed();
                    return;
                }
                HtmlNode select = node.Ancestors("select").FirstOrDefault();
                if (name == "selected" && select != null && !select.Attributes.Contains("multiple"))
                {
                    foreach (HtmlNode option in select.Descendants("option"))
                    {
                        option.Attributes.Remove("selected");
                    }
                }
                value = name;
            }
            node.SetAttributeValue(name, value);
            document.Changed();
        }

        public IElementCollection GetElementsByTagName(string id)
        {
            return document.List(node.Descendants(id.ToLowerInvariant()));
        }

        public void ScrollIntoView(bool alignWithTop)
        {
            Rectangle box = Box;
            Size view = document.ViewSize;
            Point scroll = document.Scroll;
            if (box.Top < scroll.Y || box.Bottom > scroll.Y + view.Height)
            {
                scroll.Y = alignWithTop ? box.Top : box.Bottom - view.Height;
            }
            if (box.Left < scroll.X || box.Right > scroll.X + view.Width)
            {
                // Horizontally the element is always brought to the left edge, whatever
                // alignWithTop says. A browser's scrollIntoView scrolls only as far as needed
                // along that axis.
                scroll.X = box.Left;
            }
            document.ScrollTo(scroll.X, scroll.Y);
        }

        /// <summary>
        /// A link navigates to its href, a submit button submits its form by GET, and a radio
        /// button or checkbox changes its checked state. A link or form whose target names
        /// another window asks the host for a new window first; unless the host cancels it, the
        /// page opens here, as this engine has one view.
        /// </summary>
        public void DoClick()
        {
            RaiseClick();
            string type = GetAttribute("type").ToLowerInvariant();
            string href = node.GetAttributeValue("href", null);
            if ((node.Name == "a" || node.Name == "area") && href != null)
            {
                if (document.NewWindowCancelled(node))
                {
                    return;
                }
                document.Navigate(HtmlEntity.DeEntitize(href));
            }
            else if (node.Name == "input" && type == "checkbox")
            {
                SetAttribute("checked", GetAttribute("checked") == "true" ? "" : "true");
            }
            else if (node.Name == "input" && type == "radio")
            {
                HtmlNode scope = node.Ancestors("form").FirstOrDefault() ?? node.OwnerDocument.DocumentNode;
                foreach (HtmlNode radio in scope.Descendants("input"))
                {
                    if (radio.GetAttributeValue("name", "") == node.GetAttributeValue("name", ""))
                    {
                        radio.Attributes.Remove("checked");
                    }
                }
                SetAttribute("checked", "true");
            }
            else if ((node.Name == "input" && (type == "submit" || type == "image")) || (node.Name == "button" && type == "submit"))
            {
                Submit(node.Ancestors("form").FirstOrDefault());
            }
        }

        /// <summary>
        /// Sends the form's filled-in controls to its action as a GET query.
        /// </summary>
        internal void Submit(HtmlNode form)
        {
            if (form == null || document.NewWindowCancelled(form))
            {
                return;
            }
            List<string> pairs = new List<string>();
            foreach (HtmlNode control in form.Descendants().Where(n => n.Attributes.Contains("name") && !n.Attributes.Contains("disabled")))
            {
                Element element = (Element)document.Wrap(control);
                string name = element.GetAttribute("name");
                string type = element.GetAttribute("type").ToLowerInvariant();
                if (control.Name == "select")
                {
                    foreach (HtmlNode option in Document.Chosen(control))
                    {
                        pairs.Add(Pair(name, option.GetAttributeValue("value", Document.Fold(option.InnerText))));
                    }
                }
                else if (control.Name == "textarea")
                {
                    pairs.Add(Pair(name, HtmlEntity.DeEntitize(control.InnerText)));
                }
                else if (control.Name == "input" && (type == "checkbox" || type == "radio"))
                {
                    if (element.GetAttribute("checked") == "true")
                    {
                        pairs.Add(Pair(name, control.GetAttributeValue("value", "on")));
                    }
                }
                else if (control.Name == "input" && type != "submit" && type != "button" && type != "reset" && type != "image" && type != "file")
                {
                    pairs.Add(Pair(name, element.GetAttribute("value")));
                }
            }
            if (node != form && node.Attributes.Contains("name"))
            {
                pairs.Add(Pair(GetAttribute("name"), GetAttribute("value")));
            }
            // The form's method attribute is never read, so a method="post" form also goes out as
            // a GET query, unlike a browser, which posts the fields in the request body.
            string action = HtmlEntity.DeEntitize(form.GetAttributeValue("action", ""));
            Uri target = action == "" ? new Uri(document.Url) : new Uri(new Uri(document.Url), action);
            document.Navigate(target.GetLeftPart(UriPartial.Path) + "?" + string.Join("&", pairs));
        }

        /// <summary>
        /// A key typed into the focused text field (input text or password, or textarea): a
        /// printable character is added to its value and Backspace takes the last one off. Enter
        /// in an input submits its form. Other keys are left alone.
        /// </summary>
        internal void TypeKey(char key)
        {
            string type = GetAttribute("type").ToLowerInvariant();
            bool input = node.Name == "input" && (type == "text" || type == "password");
            if (!input && node.Name != "textarea")
            {
                return;
            }
            string value = input ? GetAttribute("value") : HtmlEntity.DeEntitize(node.InnerText);
            if (key == '\r' && input)
            {
                Element form = (Element)document.Wrap(node.Ancestors("form").FirstOrDefault());
                if (form != null)
                {
                    form.Submit(form.node);
                }
                return;
            }
            if (key == '\b' && value.Length > 0)
            {
                value = value.Substring(0, value.Length - 1);
            }
            else if (!char.IsControl(key))
            {
                value += key;
            }
            else
            {
                return;
            }
            if (input)
            {
                SetAttribute("value", value);
            }
            else
            {
                InnerText = value;
            }
        }

        private static string Pair(string name, string value)
        {
            return Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(HtmlEntity.DeEntitize(value));
        }
    }

    /// <summary>
    /// The page: its address, bytes, parsed tree, active element, scroll position and layout.
    /// </summary>
    public class Document : Node, IDocument
    {
        /// <summary>
        /// Page pixels per character cell at the medium font size (a wide East Asian character
        /// takes two cells); the body keeps an 8 px margin.
        /// </summary>
        public const int CharWidth = 8;
        public const int LineHeight = 16;
        public const int Margin = 8;

        private static readonly string[] Blocks = { "html", "body", "div", "p", "h1", "h2", "h3", "h4", "h5", "h6", "ul", "ol", "li", "dl", "dt", "dd", "table", "tr", "form", "fieldset", "pre", "blockquote", "hr", "address", "center", "section", "article", "header", "footer", "nav", "main", "aside" };
        private static readonly string[] Hidden = { "head", "script", "style", "title", "noscript", "template" };
        private static readonly Dictionary<string, double> FontScale = new Dictionary<string, double>
        {
            { "xx-small", 0.6 }, { "x-small", 0.75 }, { "small", 0.9 }, { "medium", 1.0 }, { "large", 1.2 }, { "x-large", 1.5 }, { "xx-large", 2.0 },
        };

        private readonly WebBrowser browser;
        private readonly Dictionary<HtmlNode, Element> elements = new Dictionary<HtmlNode, Element>();
        private readonly Window window;
        private HtmlDocument html = new HtmlDocument();
        private string text;
        private List<string> lines;
        private Dictionary<HtmlNode, Rectangle> boxes;
        private Point scroll;

        internal Document(WebBrowser browser, string url, byte[] bytes, string charset)
        {
            this.browser = browser;
            this.Url = url;
            this.Bytes = bytes;
            this.Charset = charset;
            this.window = new Window(browser, this);
            Write(Encoding.GetEncoding(charset).GetString(bytes));
        }

        public string Url { get; private set; }
        public byte[] Bytes { get; private set; }
        public string Charset { get; set; }
        public IElement Active { get; internal set; }
        public IWindow Window { get { return window; } }
        public override IDocument Owner { get { return this; } }
        public override NodeType Type { get { return NodeType.Document; } }
        public Point Scroll { get { return scroll; } }

        public event EventHandler LoadStopped;

        internal static string Fold(string s)
        {
            return System.Text.RegularExpressions.Regex.Replace(HtmlEntity.DeEntitize(s ?? ""), @"\s+", " ").Trim();
        }

        /// <summary>
        /// The options a select has chosen: those marked selected, else the first one of a
        /// single select, as a browser shows and submits it.
        /// </summary>
        internal static IEnumerable<HtmlNode> Chosen(HtmlNode select)
        {
            List<HtmlNode> options = select.Descendants("option").ToList();
            List<HtmlNode> selected = options.Where(o => o.Attributes.Contains("selected")).ToList();
            return selected.Count > 0 || select.Attributes.Contains("multiple") ? selected : options.Take(1);
        }

        internal INode Wrap(HtmlNode node)
        {
            if (node == null || node.NodeType != HtmlNodeType.Element)
            {
                return null;
            }
            Element element;
            if (!elements.TryGetValue(node, out element))
            {
                element = new Element(this, node);
                elements[node] = element;
            }
            return element;
        }

        internal ElementList List(IEnumerable<HtmlNode> nodes)
        {
            return new ElementList(nodes.Where(n => n.NodeType == HtmlNodeType.Element).Select(n => (Element)Wrap(n)));
        }

        /// <summary>
        /// True when the node's target names another window and the host cancels that window.
        /// </summary>
        internal bool NewWindowCancelled(HtmlNode node)
        {
            string target = node.GetAttributeValue("target", "").ToLowerInvariant();
            return target != "" && target != "_self" && target != "_parent" && target != "_top" && browser.NewWindowCancelled();
        }

        internal void Navigate(string href)
        {
            // A javascript: link runs nothing, and a "#" link neither navigates nor scrolls to its
            // anchor; a browser does both.
            if (href.StartsWith("javascript:", StringComparison.OrdinalIgnoreCase) || href.StartsWith("#"))
            {
                return;
            }
            browser.Go(new Uri(new Uri(Url), href).ToString());
        }

        /// <summary>
        /// Appends to the page's source, as document.write does on an open document.
        /// </summary>
        public void Write(string s)
        {
            text = (text ?? "") + s;
            html = new HtmlDocument();
            html.LoadHtml(text);
            if (html.DocumentNode.SelectSingleNode("//body") == null)
            {
                html.LoadHtml("<html><body>" + text + "</body></html>");
            }
            elements.Clear();
            Active = null;
            Changed();
        }

        internal void Changed()
        {
            lines = null;
            browser.Repaint();
        }

        public IElement Body { get { return (IElement)Wrap(html.DocumentNode.SelectSingleNode("//body")); } }
        public IElement DocumentElement { get { return (IElement)Wrap(html.DocumentNode.SelectSingleNode("//html")); } }
        public IElementCollection Links { get { return List(html.DocumentNode.Descendants().Where(n => (n.Name == "a" || n.Name == "area") && n.Attributes.Contains("href"))); } }
        public IElementCollection Forms { get { return List(html.DocumentNode.Descendants("form")); } }
        public IElementCollection Images { get { return List(html.DocumentNode.Descendants("img")); } }
        /// <summary>
        /// Anchors and Applets give null rather than a collection, unlike a browser DOM, which
        /// gives an empty collection when there are none.
        /// </summary>
        public IElementCollection Anchors { get { return null; } }
        public IElementCollection Applets { get { return null; } }

        public IElementCollection GetElementsByTagName(string id)
        {
            return List(html.DocumentNode.Descendants(id.ToLowerInvariant()));
        }

        public IElement GetElementById(string id)
        {
            return (IElement)Wrap(html.GetElementbyId(id));
        }

        public string Title
        {
            get
            {
                HtmlNode title = html.DocumentNode.SelectSingleNode("//title");
                return title == null ? "" : Fold(title.InnerText);
            }
            set
            {
                HtmlNode title = html.DocumentNode.SelectSingleNode("//title");
                if (title != null)
                {
                    title.InnerHtml = HtmlDocument.HtmlEncode(value);
                }
            }
        }

        public string Domain { get { return new Uri(Url).Host; } }
        /// <summary>
        /// Cookie is a plain stored string, so setting it replaces the whole value. In a browser,
        /// setting document.cookie adds or updates one cookie and reading it gives them all.
        /// </summary>
        public string Cookie { get; set; }
        public string ActiveLinkColor { get; set; }
        public string Background { get; set; }
        public string BackColor { get; set; }
        public string ForeColor { get; set; }
        public string LinkColor { get; set; }
        public string VisitedLinkColor { get; set; }
        public IDocumentType DocType { get { return null; } }
        public IDOMImplementation Implementation { get { return null; } }
        public IStylesheetList Stylesheets { get { return null; } }

        public IAttribute CreateAttribute(string name) { throw new NotSupportedException(); }
        public IElement CreateElement(string tagName) { throw new NotSupportedException(); }
        /// <summary>
        /// Gives null for every point, where an engine gives the element under x and y.
        /// </summary>
        public IElement GetElement(int x, int y) { return null; }

        /// <summary>
        /// There is no script engine.
        /// </summary>
        public string InvokeScript(string script) { return null; }

        internal Size ViewSize { get { return browser.ViewSize; } }

        internal Size ContentSize
        {
            get
            {
                Layout();
                double scale = Scale;
                int width = lines.Count == 0 ? 0 : lines.Max(l => Columns(l));
                return new Size(2 * Margin + (int)(width * CharWidth * scale), 2 * Margin + (int)(lines.Count * LineHeight * scale));
            }
        }

        /// <summary>
        /// Keeps the position inside the page, and raises the window's Scroll event on a change.
        /// </summary>
        internal void ScrollTo(int x, int y)
        {
            Size content = ContentSize;
            Size view = ViewSize;
            Point next = new Point(Math.Max(0, Math.Min(x, content.Width - view.Width)), Math.Max(0, Math.Min(y, content.Height - view.Height)));
            if (next == scroll)
            {
                return;
            }
            scroll = next;
            browser.Repaint();
            window.RaiseScroll();
        }

        /// <summary>
        /// The body's font-size keyword scales the text.
        /// </summary>
        internal double Scale
        {
            get
            {
                // Only the body's inline style is read, and only a font-size keyword listed in
                // FontScale. "font-size: 12px" or a stylesheet rule leaves the scale at 1.0, where
                // a browser would apply it.
                string style = ((Element)Body).Style ?? "";
                double scale = 1.0;
                foreach (string rule in style.Split(';'))
                {
                    string[] pair = rule.Split(':');
                    if (pair.Length == 2 && pair[0].Trim() == "font-size" && FontScale.ContainsKey(pair[1].Trim()))
                    {
                        scale = FontScale[pair[1].Trim()];
                    }
                }
                return scale;
            }
        }

        internal List<string> Lines
        {
            get
            {
                Layout();
                return lines;
            }
        }

        internal Rectangle BoxOf(HtmlNode node)
        {
            Layout();
            Rectangle box;
            return boxes.TryGetValue(node, out box) ? box : Rectangle.Empty;
        }

        /// <summary>
        /// Lays the page out as lines of text: block elements start new lines, form controls show
        /// as bracketed text, and each element's box covers the cells its text took.
        /// </summary>
        private void Layout()
        {
            if (lines != null)
            {
                return;
            }
            List<StringBuilder> built = new List<StringBuilder> { new StringBuilder() };
            boxes = new Dictionary<HtmlNode, Rectangle>();
            Place(html.DocumentNode, built);
            while (built.Count > 1 && built[built.Count - 1].Length == 0)
            {
                built.RemoveAt(built.Count - 1);
            }
            lines = built.Select(b => b.ToString()).ToList();
            double scale = Scale;
            foreach (HtmlNode node in boxes.Keys.ToList())
            {
                Rectangle cells = boxes[node];
                boxes[node] = new Rectangle(Margin + (int)(cells.X * CharWidth * scale), Margin + (int)(cells.Y * LineHeight * scale),
                    (int)(cells.Width * CharWidth * scale), (int)(cells.Height * LineHeight * scale));
            }
        }

        private void Place(HtmlNode node, List<StringBuilder> built)
        {
            if (node.NodeType == HtmlNodeType.Text)
            {
                // Text inside pre is folded like any other text, so its line breaks and runs of
                // spaces are lost, where a browser keeps them.
                string s = System.Text.RegularExpressions.Regex.Replace(HtmlEntity.DeEntitize(node.InnerText), @"\s+", " ");
                StringBuilder line = built[built.Count - 1];
                if (line.Length == 0 || line[line.Length - 1] == ' ')
                {
                    s = s.TrimStart();
                }
                line.Append(s);
                return;
            }
            if (node.NodeType != HtmlNodeType.Element && node.NodeType != HtmlNodeType.Document)
            {
                return;
            }
            if (Hidden.Contains(node.Name))
            {
                return;
            }
            // Whether a tag breaks the line comes from the fixed Blocks list, not from CSS
            // display, so a div styled inline still starts a new line, unlike in a browser.
            bool block = Blocks.Contains(node.Name);
            if (block && built[built.Count - 1].Length > 0)
            {
                built.Add(new StringBuilder());
            }
            int startLine = built.Count - 1;
            int startColumn = Columns(built[startLine].ToString());
            string control = Control(node);
            if (control != null)
            {
                built[startLine].Append(control);
            }
            else if (node.Name == "br")
            {
                built.Add(new StringBuilder());
            }
            else
            {
                foreach (HtmlNode child in node.ChildNodes)
                {
                    Place(child, built);
                }
            }
            int endLine = built.Count - 1;
            int width = endLine == startLine ? Columns(built[endLine].ToString()) - startColumn : built.Skip(startLine).Max(b => Columns(b.ToString()));
            boxes[node] = new Rectangle(endLine == startLine ? startColumn : 0, startLine, Math.Max(width, 1), endLine - startLine + 1);
            if (block && built[built.Count - 1].Length > 0)
            {
                built.Add(new StringBuilder());
            }
        }

        /// <summary>
        /// The cells a text takes.
        /// </summary>
        internal static int Columns(string text)
        {
            return text.Sum(c => c >= 0x1100 && c <= 0x115F || c >= 0x2E80 && c <= 0xA4CF || c >= 0xAC00 && c <= 0xD7A3
                || c >= 0xF900 && c <= 0xFAFF || c >= 0xFE30 && c <= 0xFE4F || c >= 0xFF00 && c <= 0xFF60 || c >= 0xFFE0 && c <= 0xFFE6 ? 2 : 1);
        }

        /// <summary>
        /// The text a form control or image shows, or null for other elements.
        /// </summary>
        private string Control(HtmlNode node)
        {
            Element element = (Element)Wrap(node);
            string type = element == null ? "" : element.GetAttribute("type").ToLowerInvariant();
            switch (node.Name)
            {
            case "input":
                if (type == "hidden")
                {
                    return "";
                }
                if (type == "checkbox")
                {
                    return element.GetAttribute("checked") == "true" ? "[x]" : "[ ]";
                }
                if (type == "radio")
                {
                    return element.GetAttribute("checked") == "true" ? "(*)" : "( )";
                }
                if (type == "password")
                {
                    return "[" + new string('*', element.GetAttribute("value").Length) + "]";
                }
                return "[" + element.GetAttribute("value") + "]";
            case "select":
                return "[" + string.Join(",", Chosen(node).Select(o => Fold(o.InnerText))) + " v]";
            case "textarea":
                return "[" + Fold(node.InnerText) + "]";
            case "img":
                return "[" + element.GetAttribute("alt") + "]";
            default:
                return null;
            }
        }
    }

    /// <summary>
    /// The page's window: scrolling and its events. Each page has its own.
    /// </summary>
    public class Window : IWindow
    {
        private readonly WebBrowser browser;
        private readonly Document document;

        internal Window(WebBrowser browser, Document document)
        {
            this.browser = browser;
            this.document = document;
        }

        public event EventHandler Load, Unload, OnFocus, OnBlur, Error, Scroll;

        internal void RaiseScroll()
        {
            if (Scroll != null)
            {
                Scroll(this, EventArgs.Empty);
            }
        }

        public IDocument Document { get { return document; } }
        public IWindowCollection Frames { get { return null; } }
        public string Name { get; set; }
        public IWindow Parent { get { return null; } }
        public string StatusText { get { return ""; } }
        public IWindow Top { get { return this; } }
        public IHistory History { get { return null; } }

        /// <summary>
        /// Named window events are ignored and Focus does nothing here. Frames and History give
        /// null, where a browser window always has both.
        /// </summary>
        public void AttachEventHandler(string eventName, EventHandler handler) { }
        public void DetachEventHandler(string eventName, EventHandler handler) { }
        public void Focus() { }

        public void Open(string url)
        {
            document.Navigate(url);
        }

        public void ScrollTo(int x, int y)
        {
            document.ScrollTo(x, y);
        }
    }
}
