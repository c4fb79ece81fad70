/*
 * Builds a flyout listing the windows of every running process whose image name matches the task
 * name, with one TaskItem per window. The constructor enumerates top-level windows and keeps those
 * that pass QualifyWindow and belong to a process ID from GetOpenPIDs. FoundWindow may swap a
 * window for per-tab thumbnail windows before AddWindow creates the items. Widths are then capped
 * and heights equalized, each repanelling only on change. An empty list closes the tray right
 * after construction, and a thumbnail-button click also closes it; closing kills a global atom
 * named after the task.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;
using Jalmetro.Common.RenderPanels;
using ObjectDockTray.Controls;
using ObjectDockTray.Helpers;

namespace ObjectDockTray
{
    public partial class TaskTray : Tray
    {
        /// <summary>
        /// Image name such as "name.exe", used for the process lookup, the per-name special cases
        /// and the atom name.
        /// </summary>
        private string Taskname;
        public TaskTray()
        {
            InitializeComponent();
        }
        public TaskTray(string Taskname, Rectangle BoundsOfSource, IntPtr WindowToFollow, IntPtr WindowForPeekParent, Tray.FlyoutDirection Direction)
            : base(BoundsOfSource, Direction, WindowToFollow)
        {
            InitializeComponent();
            this.Taskname = Taskname;
            DWMThumbnail.hwndLocalPeekParent = WindowForPeekParent;
            DWMThumbnail.ExcludeWindowFromAeroPeek(this.Handle, true);
            InitWindowList();
            // No items means nothing to show. The close is deferred to a one-shot 10 ms timer
            // tick, so it runs from the message loop after the constructor returns rather than
            // inside it.
            if (TrayItems.Count == 0)
            {
                Timer DelayedImmediateClose = new Timer();
                DelayedImmediateClose.Interval = 10;
                DelayedImmediateClose.Tick += delegate
                {
                    DelayedImmediateClose.Stop();
                    this.Close();
                };
                DelayedImmediateClose.Start();
            }

            // Width is capped before heights are equalized.
            FixWidth();
            NormalizeHeight();
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The atom name is "AppListShowing_" followed by the same task name the tray was built
            // for.
            Win32.GlobalKillAtom("AppListShowing_" + Taskname);
            base.OnClosing(e);
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }

        /// <summary>
        /// give every item the ideal height of the tallest one
        /// </summary>
        private void NormalizeHeight()
        {
            // Every item has its height set to the tallest ideal height; for example, ideal
            // heights 80, 95 and 90 all become 95. The cast relies on AddWindow only ever adding
            // TaskItem controls.
            int height = 0;
            foreach (Control c in TrayItems)
                height = Math.Max(height, ((TaskItem)c).GetIdealSize().Height);

            bool repanel = false;
            foreach (Control c in TrayItems)
            {
                if (c.Height == height)
                    continue;
                c.Height = height;
                repanel = true;
            }
            if (repanel)
                RepanelForms();
        }

        /// <summary>
        /// make sure these don't get too wide when not composited
        /// </summary>
        private void FixWidth()
        {
            if (TrayItems.Count == 0)
                return;
            bool repanel = false;
            int width = Screen.PrimaryScreen.WorkingArea.Width;
            // Caps each item at the primary working-area width divided by the item count plus one.
            // For example, a 1920-pixel width with 3 items gives 480; narrower items keep their
            // width.
            int maxWidth = width / (TrayItems.Count + 1);
            foreach (Control c in TrayItems)
            {
                if (c.Width <= maxWidth)
                    continue;
                c.Width = maxWidth;
                repanel = true;
            }
            if (repanel)
                RepanelForms();
        }

        /// <summary>
        /// Cycle through the list of open windows and add them controls
        /// </summary>
        private void InitWindowList()
        {
            //get list of processes, so we don't accidentally grab a window from a related task
            List<int> OpenProcesses = GetOpenPIDs(Taskname);
            // No matching process leaves TrayItems empty, which makes the constructor schedule the
            // close.
            if (OpenProcesses.Count == 0)
                return;

            // The callback returns true on every path, so enumeration continues through all
            // top-level windows. The cheap style checks run before the process-ID lookup.
            Win32.EnumWindows((hwnd, lParam) =>
            {
                if (!QualifyWindow(hwnd))
                    return true;

                if (!OpenProcesses.Contains(Win32.GetWindowProcessId(hwnd)))
                    return true;

                FoundWindow(hwnd);

                return true;
            }, IntPtr.Zero);
        }

        /// <summary>
        /// Allows us to do wacky stuff, like parse multiple windows from the given hwnd
        /// </summary>
        /// <param name="hwnd"></param>
        private void FoundWindow(IntPtr hwnd)
        {
            // For this image name, when DWM is available, each child of class "Frame Tab" is
            // searched for a "TabWindowClass" child. That child's title is used to find a
            // top-level "TabThumbnailWindow" with the same title. The outer window is added only
            // when no such thumbnail is found.
            if (Taskname.ToLower() == "iexplore.exe" && DWMAbstractionLayer.DWMAvailable)
            {
                //an ie8 window has frames in it. each frame is a tab, and contains the tab window
                List<IntPtr> TabWindows = new List<IntPtr>();
                IntPtr tabhwnd = IntPtr.Zero;
                // Passing the previous match as the second argument makes FindWindowEx resume
                // after it, so each child is visited once until it returns IntPtr.Zero.
                while ((tabhwnd = Win32.FindWindowEx(hwnd, tabhwnd, "Frame Tab", IntPtr.Zero)) != IntPtr.Zero)
                {
                    IntPtr hostFrame = Win32.FindWindowEx(tabhwnd, IntPtr.Zero, "TabWindowClass", IntPtr.Zero);
                    if (hostFrame != IntPtr.Zero)
                    {
                        string tabTitle = Win32.GetWindowText(hostFrame);
                        if (tabTitle != "")
                        {
                            IntPtr VistaThumbnail = Win32.FindWindow("TabThumbnailWindow", tabTitle);
                            if (VistaThumbnail != IntPtr.Zero)
                                TabWindows.Add(VistaThumbnail);
                        }
                    }
                }
                if (TabWindows.Count == 0)
                    AddWindow(hwnd);
                else
                    foreach (IntPtr tab in TabWindows)
                        AddWindow(tab);
            }
            else if (Taskname.ToLower() == "firefox.exe" && DWMAbstractionLayer.DWMAvailable)
            {
                //firefox can open any number of windows
                List<IntPtr> TabWindows = new List<IntPtr>();
                IntPtr tabhwnd = IntPtr.Zero;
                // A zero parent handle searches among top-level windows, so this collects every
                // window of that class, not only windows tied to hwnd.
                while ((tabhwnd = Win32.FindWindowEx(IntPtr.Zero, tabhwnd, "MozillaTaskbarPreviewClass", IntPtr.Zero)) != IntPtr.Zero)
                {
                    TabWindows.Add(tabhwnd);
                }
                if (TabWindows.Count == 0)
                    AddWindow(hwnd);
                else
                    foreach (IntPtr tab in TabWindows)
                        AddWindow(tab);
            }
            else
            {
                //"normal" window
                AddWindow(hwnd);
            }

        }

        private void AddWindow(IntPtr hwnd)
        {
            // The item joins TrayItems before SetWindow runs, and clicking its thumbnail button
            // closes the whole tray.
            TaskItem f = new TaskItem();
            TrayItems.Add(f);
            f.SetWindow(hwnd);
            f.ThumbnailButtonClicked += delegate { this.Close(); };
        }

        /// <summary>
        /// Rules are checked in order: invisible windows and tool windows are rejected. A window
        /// with WS_EX_APPWINDOW is accepted even if it has a parent or owner. Any other window must
        /// have no parent and no owner, and must have a caption or a system menu.
        /// </summary>
        private static bool QualifyWindow(IntPtr hwnd)
        {
            //any additional rules need to go here
            if (!Win32.IsWindowVisible(hwnd))
                return false;

            uint WindowExStyle = Win32.GetWindowLong(hwnd, (uint)Win32.GetWindowLongIndex.GWL_EXSTYLE);

            if ((WindowExStyle & (uint)Win32.Extended_Window_Styles.WS_EX_TOOLWINDOW) != 0)
                return false;

            if ((WindowExStyle & (uint)Win32.Extended_Window_Styles.WS_EX_APPWINDOW) != 0)
            {
                //this window is forced onto the taskbar, so take it
                return true;
            }

            if (Win32.GetParent(hwnd) != IntPtr.Zero)
                return false;

            if (Win32.GetWindow(hwnd, Win32.GW_OWNER) != IntPtr.Zero)
                return false;

            // Rejected only when both the WS_CAPTION and the WS_SYSMENU bits are clear.
            if ((Win32.GetWindowLong(hwnd, (uint)Win32.GetWindowLongIndex.GWL_STYLE) & (uint)Win32.Window_Styles.WS_CAPTION) == 0 &&
                (Win32.GetWindowLong(hwnd, (uint)Win32.GetWindowLongIndex.GWL_STYLE) & (uint)Win32.Window_Styles.WS_SYSMENU) == 0)
                return false;

            return true;
        }

        private static List<int> GetOpenPIDs(string Taskname)
        {
            //collect the ids of all running processes with this task's image name

            List<int> OpenProcesses = new List<int>();

            try
            {
                // GetProcessesByName takes the name without its extension, so "Foo.EXE" becomes
                // "foo". Any exception is swallowed, leaving an empty or partial list.
                Process[] ps = Process.GetProcessesByName(Taskname.ToLower().Replace(".exe", ""));

                for (int i = 0; i < ps.Length; i++)
                {
                    Process p = ps[i];
                    // IDs of 0 and duplicate IDs are skipped, so each ID appears once.
                    if (p.Id == 0)
                        continue;

                    if (OpenProcesses.Contains(p.Id))
                        continue;

                    OpenProcesses.Add(p.Id);
                }
            }
            catch
            {
            }

            return OpenProcesses;
        }

        public override string ToString()
        {
            return base.ToString() + ", Taskname: " + Taskname;
        }
    }
}
