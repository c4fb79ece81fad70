using System;
using System.Windows.Forms.VisualStyles;
using System.Windows.Forms;

namespace ObjectDockTray.Helpers
{
    /// <summary>
    /// <para>http://msdn.microsoft.com/en-us/library/aa969540.aspx</para>
    /// </summary>
    /// 
    internal static class DWM
    {
        [System.Flags]
        public enum DWMWINDOWATTRIBUTE
        {
            DWMWA_NCRENDERING_ENABLED = 1, // [get] Is non-client rendering enabled/disabled
            DWMWA_NCRENDERING_POLICY, // [set] non-client policy, WTA_OPTIONS
            DWMWA_TRANSITIONS_FORCEDISABLED, // [set] Force diabled flip3d/peek or any other state
            DWMWA_ALLOW_NCPAINT, // [set] Allow contents rendered in the non-client area to be visible on the DWM drawn frame.
            DWMWA_CAPTION_BUTTON_BOUNDS, // [get] Bounds of the caption button area in window-relative space.
            DWMWA_NONCLIENT_RTL_LAYOUT, // [set] Is non-client content RTL mirrored
            DWMWA_FORCE_ICONIC_REPRESENTATION, // [set] Force this window to display iconic thumbnails.
            DWMWA_FLIP3D_POLICY, // [set] Designates how Flip3D will treat the window. FLIP3D_POLICY
            DWMWA_EXTENDED_FRAME_BOUNDS, // [get] Gets the extended frame bounds rectangle in screen space
            DWMWA_HAS_ICONIC_BITMAP, // [set] Indicates an available bitmap when there is no better thumbnail representation.
            DWMWA_DISALLOW_PEEK, // [set] Don't invoke Peek on the window.
            DWMWA_EXCLUDED_FROM_PEEK, // [set] LivePreview exclusion information
            DWMWA_LAST
        }

        [System.Flags]
        public enum DWMNCRenderingPolicy
        {
            UseWindowStyle, // Enable/disable non-client rendering based on window style
            Disabled, // Disabled non-client rendering; window style is ignored
            Enabled, // Enabled non-client rendering; window style is ignored
            Last // Last valid value; not used
        }

        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        public static extern void DwmIsCompositionEnabled(ref int enabledptr);

        /// <summary>
        /// The result is cached for the life of the process, so a later change in composition state
        /// is never seen.
        /// </summary>
        private static object _IsCompositionEnabled = null;
        public static bool IsCompositionEnabled()
        {
            if (_IsCompositionEnabled != null)
                return (bool)_IsCompositionEnabled;
            _IsCompositionEnabled = false;
            // DWM exists only from Windows 6.x onward; on older versions dwmapi.dll would fail to
            // load.
            if (Environment.OSVersion.Version.Major < 6)
                return (bool)_IsCompositionEnabled;
            int compositionEnabled = 0;
            try
            {
                DwmIsCompositionEnabled(ref compositionEnabled);
            }
            catch { }
            if (compositionEnabled > 0)
                _IsCompositionEnabled = true;
            return (bool)_IsCompositionEnabled;
        }

        /// <summary>
        /// http://msdn.microsoft.com/en-us/library/bb759804.aspx
        /// </summary>
        /// <param name="hwnd"></param>
        public static void DisableDWMTransitions(IntPtr hwnd)
        {
            if (!Win32.IsVista())
                return;
            if (!IsCompositionEnabled())
                return;

            int val = 1;
            // Setting DWMWA_TRANSITIONS_FORCEDISABLED to 1 turns off DWM transition animations for
            // the window.
            DwmSetWindowAttribute(hwnd, (int)DWMWINDOWATTRIBUTE.DWMWA_TRANSITIONS_FORCEDISABLED, ref val, System.Runtime.InteropServices.Marshal.SizeOf(val));
        }

        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref MARGINS margin);

        public struct MARGINS
        {
            public int m_Left;
            public int m_Right;
            public int m_Top;
            public int m_Bottom;
        }

        public static void DwmExtendFrameIntoClientArea(IntPtr hWnd)
        {
            MARGINS margins = new MARGINS();
            // A margin of -1 on every side makes the glass frame cover the whole client area.
            margins.m_Left = margins.m_Top = margins.m_Right = margins.m_Bottom = -1;
            DwmExtendFrameIntoClientArea(hWnd, ref margins);
        }

        [System.Runtime.InteropServices.DllImport("dwmapi.dll")]
        public static extern void DwmSetWindowAttribute(IntPtr hwnd, int attr, ref int attrValue, int attrSize);
    }
}
