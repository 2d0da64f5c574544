/*
 * Declares only the parts of the WebBrowser COM interfaces and enums needed to call ExecWB.
 * TypeIdentifier matches them to the real COM types by GUID, or by scope and name, so the full
 * interop assembly is not required.
 */
namespace SHDocVw
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport , TypeIdentifier() , System.Reflection.DefaultMember("Name") , Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E")]
    public interface IWebBrowser2 : SHDocVw.IWebBrowserApp , SHDocVw.IWebBrowser
    {
        /// <summary>
        /// Late-bound calls reach this method by dispatch ID 502. pvaIn and pvaOut travel as
        /// VARIANTs.
        /// </summary>
        [DispId(502)]
        void ExecWB([In] SHDocVw.OLECMDID cmdID, [In] SHDocVw.OLECMDEXECOPT cmdexecopt, [In, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvaIn, [In, Out, Optional, MarshalAs(UnmanagedType.Struct)] ref object pvaOut);
    }

    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.OLECMDEXECOPT")]
    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DODEFAULT = 0,
        OLECMDEXECOPT_PROMPTUSER = 1,
        OLECMDEXECOPT_DONTPROMPTUSER = 2,
        OLECMDEXECOPT_SHOWHELP = 3,
    }

    [ComImport , TypeIdentifier() , Guid("0002DF05-0000-0000-C000-000000000046")]
    public interface IWebBrowserApp : SHDocVw.IWebBrowser
    {
    }

    /// <summary>
    /// These empty interfaces only complete the inheritance chain, and their GUIDs identify them.
    /// </summary>
    [ComImport , TypeIdentifier() , Guid("EAB22AC1-30C1-11CF-A7EB-0000C05BAE0B")]
    public interface IWebBrowser
    {
    }

    [TypeIdentifier("eab22ac0-30c1-11cf-a7eb-0000c05bae0b", "SHDocVw.OLECMDID")]
    public enum OLECMDID
    {
        /// <summary>
        /// This is the only command declared, and the value 63 must match the browser's command ID.
        /// </summary>
        OLECMDID_OPTICAL_ZOOM = 63,
    }

}
