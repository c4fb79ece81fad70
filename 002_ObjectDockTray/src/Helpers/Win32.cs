/*
 * Declares the user32 and kernel32 entry points, constants and structs the tray needs to enumerate
 * windows, read their titles, styles and owners, reorder and message them, query the animation
 * setting and manage global atoms. Most members are direct P/Invoke declarations. The few managed
 * wrappers hide a buffer or an out parameter and return a plain value. No state is kept between
 * calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ObjectDockTray.Helpers
{
	/// <summary>
	/// The user32 and kernel32 calls the tray makes.
	/// </summary>
	public static class Win32
	{
		public const int GW_OWNER = 4;
		public const int WM_SYSCOMMAND = 0x0112;
		public const int SC_CLOSE = 0xF060;
		/// <summary>
		/// A zero handle passed to SetWindowPos as hWndInsertAfter puts the window at the top of
		/// the z-order.
		/// </summary>
		public static readonly IntPtr HWND_TOP = IntPtr.Zero;
		public const uint SWP_NOSIZE = 0x0001;
		public const uint SWP_NOMOVE = 0x0002;
		public const uint SWP_NOACTIVATE = 0x0010;
		public const uint SPI_GETANIMATION = 0x0048;
		public const uint SPI_SETANIMATION = 0x0049;

		/// <summary>
		/// The indices are negative ints (-16 for the style, -20 for the extended style), written
		/// as uint bit patterns because GetWindowLong below takes a uint index.
		/// </summary>
		public enum GetWindowLongIndex : uint
		{
			GWL_STYLE = 0xFFFFFFF0,
			GWL_EXSTYLE = 0xFFFFFFEC
		}

		[Flags]
		public enum Window_Styles : uint
		{
			WS_SYSMENU = 0x00080000,
			WS_CAPTION = 0x00C00000
		}

		[Flags]
		public enum Extended_Window_Styles : uint
		{
			WS_EX_TOOLWINDOW = 0x00000080,
			WS_EX_APPWINDOW = 0x00040000
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left, Top, Right, Bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SIZE
		{
			public int x, y;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct ANIMATIONINFO
		{
			public int cbSize;
			public int iMinAnimate;
		}

		public delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr GetProp(IntPtr hWnd, string lpString);

		[DllImport("user32.dll")]
		public static extern bool SetProp(IntPtr hWnd, string lpString, IntPtr hData);

		[DllImport("user32.dll")]
		public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern bool PostMessage(IntPtr hWnd, int Msg, IntPtr wParam, IntPtr lParam);

		[DllImport("user32.dll")]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		/// <summary>
		/// Same FindWindow entry point, but the title is an IntPtr, so callers pass IntPtr.Zero and
		/// match by class name alone.
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		public static extern IntPtr FindWindow_NoTitle(string lpClassName, IntPtr lpWindowName);

		[DllImport("user32.dll")]
		public static extern IntPtr FindWindowEx(IntPtr hwndParent, IntPtr hwndChildAfter, string lpszClass, IntPtr lpszWindow);

		[DllImport("user32.dll", EntryPoint = "GetWindowText")]
		static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

		public static string GetWindowText(IntPtr hWnd)
		{
			// GetWindowText copies at most Capacity - 1 characters plus the terminator, so a
			// longer title comes back cut short; a window with no title, or a failed call, gives
			// an empty string.
			StringBuilder title = new StringBuilder(1024);
			GetWindowText(hWnd, title, title.Capacity);
			return title.ToString();
		}

		[DllImport("user32.dll")]
		public static extern bool GetWindowRect(IntPtr hWnd, ref RECT lpRect);

		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern uint GetWindowLong(IntPtr hWnd, uint nIndex);

		[DllImport("user32.dll")]
		public static extern IntPtr GetParent(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

		[DllImport("user32.dll")]
		static extern uint GetWindowThreadProcessId(IntPtr hWnd, out int lpdwProcessId);

		/// <summary>
		/// The id of the process that owns the window.
		/// </summary>
		public static int GetWindowProcessId(IntPtr hWnd)
		{
			int pid;
			// The thread id that the call returns is discarded; only the process id from the out
			// parameter is kept.
			GetWindowThreadProcessId(hWnd, out pid);
			return pid;
		}

		[DllImport("user32.dll")]
		public static extern void SwitchToThisWindow(IntPtr hWnd, bool fAltTab);

		[DllImport("user32.dll")]
		public static extern bool SetWindowPos(IntPtr hWnd, IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);

		/// <summary>
		/// Overload for the ANIMATIONINFO actions (SPI_GETANIMATION / SPI_SETANIMATION), where
		/// uiParam carries the struct's size.
		/// </summary>
		[DllImport("user32.dll")]
		public static extern bool SystemParametersInfo(uint uiAction, int uiParam, ref ANIMATIONINFO pvParam, int fWinIni);

		[DllImport("kernel32")]
		public static extern ushort GlobalAddAtom(string lpString);

		[DllImport("kernel32")]
		public static extern ushort GlobalFindAtom(string lpString);

		[DllImport("kernel32")]
		public static extern ushort GlobalDeleteAtom(ushort nAtom);

		/// <summary>
		/// Removes every reference to the atom, so other programs no longer find it.
		/// </summary>
		public static void GlobalKillAtom(string lpString)
		{
			ushort atom;
			// Each GlobalDeleteAtom drops one reference, and GlobalFindAtom returns 0 once none
			// remain; an atom added three times therefore takes three passes.
			while ((atom = GlobalFindAtom(lpString)) != 0)
				GlobalDeleteAtom(atom);
		}

		/// <summary>
		/// True on Windows Vista (NT 6.0) and later; false on any other system.
		/// </summary>
		public static bool IsVista()
		{
			return Jalmetro.Common.Helpers.Win32.IsVista();
		}

		/// <summary>
		/// True on Windows 7 (NT 6.1) and later; false on any other system.
		/// </summary>
		public static bool IsWin7()
		{
			// Compares the full version: 6.0 gives false, 6.1 gives true, and any later NT version
			// gives true as well.
			return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version >= new Version(6, 1);
		}
	}
}
