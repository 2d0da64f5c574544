// Part of the renderer stand-in (see WebBrowser.cs). Lib.Harmony bridges the members that Mono's
// WinForms never passes to an engine: WebBrowser.DocumentStream, HtmlElement.Focus,
// HtmlElement.InvokeMember, WebBrowserBase.ActiveXInstance (for ExecWB's optical zoom),
// WebBrowser.Print (to a stand-in printer that writes the page's text to BelteDexPrint.txt beside
// the exe) and the typed characters that reach the WebBrowser's window (to the focused text
// field). It also makes HtmlElement.OffsetParent null where the engine's is, as on Windows;
// Mono wraps the null, so a walk up the offset parents never ends. And it gives a form's window
// the class name its CreateParams asked for, which Mono leaves out and the user32 stand-in reads.
// SystemInformation's frame border and caption height are read from the window manager's frame,
// as on Windows they match the frame that a resizable window has; Mono answers fixed sizes. The
// rows of a DrawMode.Normal ListBox keep to its font's height, as on Windows, whatever ItemHeight
// it is given.
namespace Mono.WebKit
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Runtime.Remoting;
    using System.Runtime.Remoting.Messaging;
    using System.Runtime.Remoting.Proxies;
    using System.Windows.Forms;
    using HarmonyLib;

    internal static class Bridge
    {
        private const int OLECMDID_OPTICAL_ZOOM = 63;
        private const int WM_CHAR = 0x0102;
        private const int WS_THICKFRAME = 0x00040000;

        public const string PRINT_FILE = "BelteDexPrint.txt";

        private static readonly FieldInfo webHost = typeof(WebBrowserBase).GetField("webHost", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo element = typeof(HtmlElement).GetField("element", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly PropertyInfo createParams = typeof(Control).GetProperty("CreateParams", BindingFlags.NonPublic | BindingFlags.Instance);
        private static readonly FieldInfo display = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUIX11").GetField("DisplayHandle", BindingFlags.NonPublic | BindingFlags.Static);
        private static readonly MethodInfo frameExtents = display == null ? null : display.DeclaringType.GetMethod("FrameExtents", BindingFlags.NonPublic | BindingFlags.Static);

        public static void Apply()
        {
            Harmony harmony = new Harmony("mono-webkit");
            Prefix(harmony, typeof(System.Windows.Forms.WebBrowser).GetProperty("DocumentStream").GetGetMethod(), "DocumentStream");
            Prefix(harmony, typeof(HtmlElement).GetMethod("Focus"), "Focus");
            Prefix(harmony, typeof(HtmlElement).GetMethod("InvokeMember", new[] { typeof(string) }), "InvokeMember");
            Prefix(harmony, typeof(WebBrowserBase).GetProperty("ActiveXInstance").GetGetMethod(), "ActiveXInstance");
            Prefix(harmony, typeof(System.Windows.Forms.WebBrowser).GetMethod("Print"), "Print");
            Prefix(harmony, typeof(HtmlElement).GetProperty("OffsetParent").GetGetMethod(), "OffsetParent");
            Prefix(harmony, typeof(WebBrowserBase).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance), "WndProc");
            Prefix(harmony, typeof(SystemInformation).GetProperty("FrameBorderSize").GetGetMethod(), "FrameBorderSize");
            Prefix(harmony, typeof(SystemInformation).GetProperty("CaptionHeight").GetGetMethod(), "CaptionHeight");
            Prefix(harmony, typeof(ListBox).GetProperty("ItemHeight").GetSetMethod(), "ItemHeight");
            harmony.Patch(typeof(Control).GetMethod("CreateHandle", BindingFlags.NonPublic | BindingFlags.Instance), null, new HarmonyMethod(typeof(Bridge).GetMethod("CreateHandle", BindingFlags.NonPublic | BindingFlags.Static)));
        }

        private static void Prefix(Harmony harmony, MethodBase original, string prefix)
        {
            harmony.Patch(original, new HarmonyMethod(typeof(Bridge).GetMethod(prefix, BindingFlags.NonPublic | BindingFlags.Static)));
        }

        private static WebBrowser Engine(object control)
        {
            return webHost.GetValue(control) as WebBrowser;
        }

        private static bool DocumentStream(System.Windows.Forms.WebBrowser __instance, ref Stream __result)
        {
            WebBrowser engine = Engine(__instance);
            __result = engine == null || engine.Page == null ? null : new MemoryStream(engine.Page.Bytes);
            return false;
        }

        private static bool Focus(HtmlElement __instance)
        {
            Element target = element.GetValue(__instance) as Element;
            if (target == null)
            {
                return true;
            }
            target.Focus();
            return false;
        }

        private static bool InvokeMember(HtmlElement __instance, string methodName, ref object __result)
        {
            Element target = element.GetValue(__instance) as Element;
            if (target == null)
            {
                return true;
            }
            switch (methodName.ToLowerInvariant())
            {
            case "click":
                target.DoClick();
                break;
            case "focus":
                target.Focus();
                break;
            case "blur":
                target.Blur();
                break;
            case "submit":
                target.Submit(target.node);
                break;
            }
            __result = null;
            return false;
        }

        private static bool ActiveXInstance(WebBrowserBase __instance, ref object __result)
        {
            WebBrowser engine = Engine(__instance);
            if (engine == null)
            {
                return true;
            }
            __result = new ActiveX(engine).GetTransparentProxy();
            return false;
        }

        private static bool Print(System.Windows.Forms.WebBrowser __instance)
        {
            WebBrowser engine = Engine(__instance);
            if (engine == null)
            {
                return true;
            }
            File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PRINT_FILE), engine.Text);
            return false;
        }

        private static bool OffsetParent(HtmlElement __instance, ref HtmlElement __result)
        {
            Element target = element.GetValue(__instance) as Element;
            if (target == null || target.OffsetParent != null)
            {
                return true;
            }
            __result = null;
            return false;
        }

        /// <summary>
        /// A typed character goes to the page's focused element, and then on through Mono's own
        /// handling.
        /// </summary>
        private static void WndProc(WebBrowserBase __instance, ref Message m)
        {
            WebBrowser engine = m.Msg == WM_CHAR ? Engine(__instance) : null;
            Element field = engine == null || engine.Page == null ? null : engine.Page.Active as Element;
            if (field != null)
            {
                field.TypeKey((char)m.WParam.ToInt32());
            }
        }

        private static bool FrameBorderSize(ref System.Drawing.Size __result)
        {
            int[] frame = Frame();
            if (frame == null)
            {
                return true;
            }
            __result = new System.Drawing.Size(frame[0], frame[3]);
            return false;
        }

        private static bool CaptionHeight(ref int __result)
        {
            int[] frame = Frame();
            if (frame == null)
            {
                return true;
            }
            __result = frame[2] - frame[3];
            return false;
        }

        /// <summary>
        /// On Windows the rows of a DrawMode.Normal list follow its font, whatever ItemHeight it is
        /// given. Mono keeps a given height, so a larger font overlapped its rows.
        /// </summary>
        private static bool ItemHeight(ListBox __instance)
        {
            return __instance.DrawMode != DrawMode.Normal;
        }

        /// <summary>
        /// The left, right, top and bottom of the window manager's frame around the first open
        /// form that has a sizing frame (WS_THICKFRAME), or null until one is framed.
        /// </summary>
        private static int[] Frame()
        {
            foreach (Form form in Application.OpenForms)
            {
                IntPtr parent = IntPtr.Zero;
                if (frameExtents == null || !form.IsHandleCreated || (((CreateParams)createParams.GetValue(form, null)).Style & WS_THICKFRAME) == 0
                    || (parent = TopLevel((IntPtr)display.GetValue(null), form)) == IntPtr.Zero)
                {
                    continue;
                }
                object borders = frameExtents.Invoke(null, new object[] { parent });
                int[] frame = Array.ConvertAll(new[] { "left", "right", "top", "bottom" }, side => (int)borders.GetType().GetField(side).GetValue(borders));
                return Array.TrueForAll(frame, side => side == 0) ? null : frame;
            }
            return null;
        }

        [DllImport("libX11")]
        private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

        [DllImport("libX11")]
        private static extern int XSetClassHint(IntPtr display, IntPtr window, ref ClassHint hint);

        [DllImport("libX11")]
        private static extern int XFree(IntPtr data);

        private struct ClassHint
        {
            public IntPtr Name;
            public IntPtr Class;
        }

        /// <summary>
        /// After a form's window is made, its top-level window (the parent of Mono's client
        /// window) gets its class name as WM_CLASS.
        /// </summary>
        private static void CreateHandle(Control __instance)
        {
            IntPtr x11 = !(__instance is Form) || display == null ? IntPtr.Zero : (IntPtr)display.GetValue(null);
            IntPtr parent = x11 == IntPtr.Zero ? IntPtr.Zero : TopLevel(x11, __instance);
            if (parent == IntPtr.Zero)
            {
                return;
            }
            IntPtr name = Marshal.StringToHGlobalAnsi(((CreateParams)createParams.GetValue(__instance, null)).ClassName);
            ClassHint hint = new ClassHint { Name = name, Class = name };
            XSetClassHint(x11, parent, ref hint);
            Marshal.FreeHGlobal(name);
        }

        /// <summary>
        /// A form's top-level window, the parent of Mono's client window, or zero.
        /// </summary>
        private static IntPtr TopLevel(IntPtr x11, Control form)
        {
            IntPtr root, parent, children;
            int count;
            if (XQueryTree(x11, form.Handle, out root, out parent, out children, out count) == 0)
            {
                return IntPtr.Zero;
            }
            if (children != IntPtr.Zero)
            {
                XFree(children);
            }
            return parent;
        }

        /// <summary>
        /// What ActiveXInstance gives: it can be cast to SHDocVw.IWebBrowser2, and its ExecWB sets
        /// the engine's zoom for OLECMDID_OPTICAL_ZOOM.
        /// </summary>
        private class ActiveX : RealProxy, IRemotingTypeInfo
        {
            private readonly WebBrowser engine;

            public ActiveX(WebBrowser engine)
                : base(typeof(MarshalByRefObject))
            {
                this.engine = engine;
            }

            public string TypeName { get; set; }

            public bool CanCastTo(Type fromType, object o)
            {
                return fromType.FullName == "SHDocVw.IWebBrowser2";
            }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                if (call.MethodName == "ExecWB" && Convert.ToInt32(call.Args[0]) == OLECMDID_OPTICAL_ZOOM)
                {
                    engine.Zoom = Convert.ToInt32(call.Args[2]);
                }
                return new ReturnMessage(null, call.Args, call.ArgCount, call.LogicalCallContext, call);
            }
        }
    }
}
