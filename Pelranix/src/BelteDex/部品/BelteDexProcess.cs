/*
 * Lists the visible, unowned, titled top-level desktop windows and brings a chosen one to the
 * front, using user32 calls. GetProcessList walks every top-level window in turn and skips any
 * window that is owned, hidden or untitled. It also skips windows with three listed titles and any
 * window whose class name contains BelteDexClassName. It returns title and handle pairs.
 * TaskChange takes one of those pairs, restores the window if it is minimized, then raises it. The
 * list is a snapshot, and a handle in it is used later exactly as it was captured.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Collections.Generic;


namespace BelteDex.部品
{
    /// <summary>
    /// Pairs a window's title text with its handle, filled only by GetProcessList and consumed by
    /// TaskChange.
    /// </summary>
    class BelteDexProcessData
    {
        public string title;
        public IntPtr MainWindowHandle = IntPtr.Zero;
    }

    class BelteDexProcess
    {
        /// <summary>
        /// Passed to GetWindow to fetch a window's owner; a non-zero result marks an owned window
        /// such as a dialog.
        /// </summary>
        const int GW_OWNER = 4;
        /// <summary>
        /// ShowWindow command that returns a minimized window to its previous size and position.
        /// </summary>
        const int SW_RESTORE = 9;
        /// <summary>
        /// Despite the name, this is compared against window title text, not class names.
        /// </summary>
        const string PelranixClassName = "PelranixMain";
        const string PelranixWindowName = "Pelranix::Keyboard";

        /// <summary>
        /// Matched as a substring of the class name; being public and non-readonly, changing it
        /// changes which windows are hidden.
        /// </summary>
        public static String BelteDexClassName = "BelteDex";
        public static String ProgramManager = "Program Manager";

        [DllImport("user32.dll")]
        private static extern IntPtr GetClassName(IntPtr hwnd, StringBuilder str, int size);
        [DllImport("user32.dll")]
        private static extern IntPtr FindWindowExW(
        IntPtr hWndParent,
        IntPtr hWndChildAfter,
        IntPtr lpszClass,
        IntPtr lpszWindow
        );

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindow(
        IntPtr hwnd,
        uint uCmd
        );

        [DllImport("user32.dll")]
        private static extern bool IsWindowVisible(
        IntPtr hwnd
        );

        [DllImport("user32.dll")]
        private static extern int GetWindowTextLength(

        IntPtr hwnd
        );

        [DllImport("user32.dll")]

        private static extern int GetWindowText(
        IntPtr hWnd,
        StringBuilder lpStr,
        int nMaxCount
        );

        [DllImport("user32.dll")]
        private static extern bool IsIconic(
        IntPtr hWnd
        );

        [DllImport("user32.dll")]
        private static extern int ShowWindow(
        IntPtr hWnd,
        int nCmdShow
        );

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(
        IntPtr hwnd
        );

        [DllImport("user32.dll")]
        public static extern bool BringWindowToTop(
        IntPtr hwnd
        );
        /// <summary>
        /// Passing IntPtr.Zero for the class and window arguments applies no filter, so any window
        /// matches.
        /// </summary>
        static IntPtr FindWindowEx(IntPtr hWndParent, IntPtr hWndChildAfter, IntPtr lpszClass, IntPtr lpszWindow)
        {
            return FindWindowExW(hWndParent, hWndChildAfter, lpszClass, lpszWindow);
        }

        public List<BelteDexProcessData> GetProcessList()
        {
            List<BelteDexProcessData> result = new List<BelteDexProcessData>();
            // A zero parent limits the search to top-level windows; passing the previous handle as
            // childAfter steps to the next sibling, and a zero result ends the loop.
            for (IntPtr hWnd = FindWindowEx(
                IntPtr.Zero, IntPtr.Zero, IntPtr.Zero, IntPtr.Zero);
                hWnd != IntPtr.Zero; hWnd = FindWindowEx(IntPtr.Zero, hWnd, IntPtr.Zero, IntPtr.Zero))
            {
                // Owned, invisible or untitled windows are skipped before any text is read, which
                // keeps tool windows and blank windows out.
                if (GetWindow(hWnd, GW_OWNER) != IntPtr.Zero ||
                    !IsWindowVisible(hWnd) ||
                    GetWindowTextLength(hWnd) <= 0)
                    continue;

                // A 256-character buffer holds at most 255 characters plus the terminator, so
                // longer titles come back truncated.
                StringBuilder title = new StringBuilder(256);
                GetWindowText(hWnd, title, title.Capacity);
                // Exact, case-sensitive matches; a title that differs only in case is still
                // listed.
                if (title.ToString() == PelranixClassName || title.ToString() == PelranixWindowName || title.ToString() == ProgramManager)
                    continue;

                StringBuilder className = new StringBuilder(256);
                GetClassName(hWnd, className, className.Capacity);
                // Any window whose class name contains "BelteDex" is excluded, which keeps this
                // browser's own windows out of the list.
                if (className.ToString().Contains(BelteDexClassName))
                    continue;

                BelteDexProcessData unit = new BelteDexProcessData();
                unit.title = title.ToString();
                unit.MainWindowHandle = hWnd;
                result.Add(unit);
            }
            return result;
        }

        /// <summary>
        /// Raises the window of one listed entry; a null argument throws NullReferenceException on
        /// the first access.
        /// </summary>
        public void TaskChange(BelteDexProcessData processdata)
        {
            // Restoring first matters, because raising a minimized window would leave it as an
            // icon.
            if (IsIconic(processdata.MainWindowHandle))
            {
                ShowWindow(processdata.MainWindowHandle, SW_RESTORE);
            }
            SetForegroundWindow(processdata.MainWindowHandle);
            BringWindowToTop(processdata.MainWindowHandle);

        }
    }
}
