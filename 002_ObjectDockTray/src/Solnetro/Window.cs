/*
 * Wraps a native window handle with user32 calls to read and change its title, z-order,
 * visibility, size, icon and activation. An instance stores only the handle plus an optional
 * cached title and process name; every other value is queried live from the system on each read.
 * Minimize, Maximize, Restore and Activate switch off the system minimize/restore animation for
 * the duration of their command and then put the user's previous setting back. VisibleOnTaskbar
 * decides which windows count as taskbar entries, and the TopMost setter uses it, through
 * WindowsList, to pick another window to activate after pushing this one to the bottom.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using ObjectDockTray.Helpers;

namespace Solnetro
{
	/// <summary>
	/// Class Window
	/// </summary>
	public class Window
	{
		/// <summary>
		/// ShowWindow command values passed to ShowWindowAsync by Visible and Activate.
		/// </summary>
		private const int SW_HIDE			= 0;
		private const int SW_SHOWNORMAL		= 1;
		private const int SW_SHOWMINIMIZED	= 2;
		private const int SW_SHOWMAXIMIZED	= 3;
		private const int SW_SHOWNOACTIVATE	= 4;
		private const int SW_SHOW			= 5;
		private const int SW_RESTORE		= 9;
		private const int SW_SHOWDEFAULT	= 10;

		public const int GWL_EXSTYLE = (-20);


		public const int GW_OWNER		=4;
		public const int GW_HWNDNEXT	=2;
		public const int GW_HWNDPREV	=3;
		
		/// <summary>
		/// Extended-style bits tested against the GWL_EXSTYLE value by TopMost and
		/// VisibleOnTaskbar.
		/// </summary>
		private const int WS_EX_TOOLWINDOW		=0x00000080;
		private const int WS_EX_APPWINDOW		=0x00040000;
		private const int WS_EX_CONTROLPARENT	=0x00010000;
		private const int WS_EX_TOPMOST			=0x00000008;

		public const int GWL_STYLE	=(-16);
		public const uint WS_CAPTION	=0x00C00000;
		public const uint WS_SYSMENU	=0x00080000;

		/// <summary>
		/// WM_GETICON icon sizes and class-icon indexes, tried in a fixed fallback order by Icon.
		/// </summary>
		private const int WM_GETICON= 0x7F;
		private const int ICON_SMALL= 0;
		private const int ICON_BIG	= 1;
		private const int ICON_SMALL2= 2;
		private const int GCL_HICONSM= -34;
		private const int GCL_HICON	= -14;

		/// <summary>
		/// WM_SYSCOMMAND commands that act as if the user picked the matching system-menu item.
		/// </summary>
		private const int WM_SYSCOMMAND	= 0x112;
		private const int SC_MINIMIZE	= 0xF020;
		private const int SC_MAXIMIZE	= 0xF030;
		private const int SC_RESTORE	= 0xF120;
		private const int SC_CLOSE		= 0xF060;

		/// <summary>
		/// Special insert-after handles for SetWindowPos; the enum is the type of its second
		/// parameter, so the negative values are passed through as handles.
		/// </summary>
		public      enum WindowPlacement
		{
			HWD_NOTOPMOST = -2,
			HWD_TOPMOST =-1,
			HWD_TOP =0,
			HWD_BOTTOM =1,
		}

		[Flags]
		public      enum WindowPosition
		{
			SWP_NOSIZE = 1,
			SWP_NOMOVE = 2,
			SWP_NOACTIVATE=16,
			SWP_SHOWWINDOW = 64,
			SWP_NOSENDCHANGING = 0x400,
		}

		/// <summary>
		/// The native handle every call in this class acts on; it is set only by the constructors.
		/// </summary>
		private nint hwnd;
		/// <summary>
		/// Cached title and process name, filled only by the three-argument constructor and read
		/// only by ToString; Title reads the live caption instead.
		/// </summary>
		private string m_Title;
		private string m_Process;

		[DllImport("user32.dll", SetLastError = true)]
		public static extern nint SendMessage(nint hWnd, uint Msg, int wParam, int lParam);

		[DllImport("user32.dll")]
		private static extern bool ShowWindowAsync(nint hWnd, int nCmdShow);

		[DllImport("user32.dll")]
		private static extern bool SetForegroundWindow(nint hWnd);

		[DllImport("user32.dll")]
		public static extern bool IsWindow(nint hWnd);

		[DllImport("user32.dll")]
		public static extern bool IsIconic(nint hWnd);

		[DllImport("user32.dll")]
		private static extern bool IsZoomed(nint hWnd);

		[DllImport("user32.dll")]
		private static extern nint GetForegroundWindow();

		[DllImport("user32.dll")]
		private static extern nint GetWindowThreadProcessId(nint hWnd, nint ProcessId);

		[DllImport("user32.dll")]
		private static extern nint AttachThreadInput(nint idAttach, nint idAttachTo, int fAttach);

		[DllImport("user32.dll")]
		public static extern bool IsWindowVisible(nint hWnd);

		[DllImport("user32", EntryPoint = "FindWindow")]
		public static extern nint FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		private static extern int GetWindowText(nint hWnd, StringBuilder title, int size);

		[DllImport("user32.dll")]
		private static extern int SetWindowText(nint hWnd, string title);

		[DllImport("user32")]
		public static extern uint GetWindowLong(nint hwnd, int nIndex);

		[DllImport("user32")]
		public static extern int SetWindowLong(nint hwnd, int nIndex, int WndStyle);

		[DllImport("user32")]
		public static extern nint GetWindow(nint hwnd, int wFlag);

		[DllImport("user32")]
		public static extern nint GetParent(nint hwnd);

		[DllImport("user32")]
		public static extern int GetProp(nint hwnd, string lpString);

		[DllImport("user32.dll")]
		public static extern int SetWindowPos(nint hwnd, WindowPlacement hWndInsertAfter, int x, int y, int cx, int cy, WindowPosition wFlags);

		[DllImport("user32")]
		public static extern int GetClassLong(nint hwnd, int nIndex);

		[DllImport("user32")]
		public static extern int GetWindowRect(nint hwnd,ref  Rect lpRect);

		[DllImport("user32")]
		public static extern int MoveWindow(nint hwnd, int x, int y, int nWidth, int nHeight, int bRepaint);

		[DllImport("user32")]
		public static extern int SwitchToThisWindow(nint hwnd, bool b);

		/// <summary>
		/// Field order left, top, right, bottom matches the native RECT that GetWindowRect fills by
		/// reference, so it must not be reordered.
		/// </summary>
		public struct Rect
		{
			public int left,top,right,bottom;

			public Rect(int left, int top, int right, int bottom)
			{
				this.left=left;
				this.top=top;
				this.right=right;
				this.bottom=bottom;
			}

		}

		public nint hWnd { get { return hwnd; } }
		public string Process { get { return m_Process; } }

		/// <summary>
		/// Leaves the cached title and process null, so ToString on such an instance returns null.
		/// </summary>
		public Window(nint hWnd)
		{
			hwnd = hWnd;
		}
		public Window(string Title, nint hWnd, string Process)
		{
			m_Title = Title;
			hwnd = hWnd;
			m_Process = Process;
		}
      
		public string Title
		{
			get
			{
				// A 5000-char buffer with a limit of 4999 leaves room for the terminator; longer
				// captions come back truncated.
				StringBuilder title = new StringBuilder(5000);
				GetWindowText(hwnd, title, 5000-1);
				return title.ToString();
			}
			set
			{
				SetWindowText(hwnd, value);
			}
		}

		public bool TopMost
		{
			get
			{
				var exstyle = GetWindowLong(hwnd, GWL_EXSTYLE);
				// Reports only the WS_EX_TOPMOST bit of the extended style.
				return ((WS_EX_TOPMOST & exstyle) == WS_EX_TOPMOST);
			}
			set
			{
				if(value == true)
				{
					// The window is activated first and then pinned above non-topmost windows;
					// SWP_NOSIZE and SWP_NOMOVE keep the zero coordinates from being applied.
					Activate();
					SetWindowPos(hwnd,WindowPlacement.HWD_TOPMOST,0,0,0,0, WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE);
				}
				else
				{
					// Moving a window to HWND_BOTTOM also drops its topmost status, and
					// SWP_NOACTIVATE keeps it from being activated by the move.
					SetWindowPos(hwnd,WindowPlacement.HWD_BOTTOM,0,0,0,0,
						WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOACTIVATE);
                
					// Hands focus to the first window in WindowsList order that shows on the
					// taskbar, is not this window and is not minimized; if none qualifies, focus
					// is left where it is.
					foreach(Window win in new WindowsList())
					{
						if(win.VisibleOnTaskbar && win.hwnd != hwnd && !IsIconic(win.hwnd))
						{
							win.Activate();
							break;
						}
					}
				}
			}
		}

		public bool TopMostNoActivate
		{
			get
			{
				var exstyle = GetWindowLong(hwnd, GWL_EXSTYLE);
				return ((WS_EX_TOPMOST & exstyle) == WS_EX_TOPMOST);
			}
			set
			{
				if (value == true)
				{
					// The current foreground window is remembered so it can be switched back to
					// after this window is raised.
					var oldFoWindow = GetForegroundWindow();
					// Topmost, not-topmost, topmost, then top: the z-order changes run in this
					// order with SWP_NOSENDCHANGING so the window is not told its position is
					// changing.
					SetWindowPos(hwnd, WindowPlacement.HWD_TOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_NOTOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_TOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_TOP, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SwitchToThisWindow(hwnd, true);

					// A zero handle means there was no foreground window, so there is nothing to
					// return focus to.
					if (oldFoWindow != 0) { SwitchToThisWindow(oldFoWindow, true); }
				}
				else
				{
					// Clearing topmost and sending to the bottom is done twice in the same order;
					// SWP_NOACTIVATE on the bottom moves keeps activation unchanged.
					SetWindowPos(hwnd, WindowPlacement.HWD_NOTOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_BOTTOM, 0, 0, 0, 0, WindowPosition.SWP_NOSIZE
							| WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOACTIVATE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_NOTOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_BOTTOM, 0, 0, 0, 0, WindowPosition.SWP_NOSIZE
							| WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOACTIVATE | WindowPosition.SWP_NOSENDCHANGING);
                
				}
			}
		}

		/// <summary>
		/// Same z-order sequence as TopMostNoActivate, but with no SwitchToThisWindow calls, so the
		/// foreground window is never changed.
		/// </summary>
		public bool TopMostNoActivate2
		{
			get
			{
				var exstyle = GetWindowLong(hwnd, GWL_EXSTYLE);
				return ((WS_EX_TOPMOST & exstyle) == WS_EX_TOPMOST);
			}
			set
			{
				if (value == true)
				{
					SetWindowPos(hwnd, WindowPlacement.HWD_TOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_NOTOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_TOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_TOP, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);
				}
				else
				{
					SetWindowPos(hwnd, WindowPlacement.HWD_NOTOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_BOTTOM, 0, 0, 0, 0, WindowPosition.SWP_NOSIZE
							| WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOACTIVATE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_NOTOPMOST, 0, 0, 0, 0,
							WindowPosition.SWP_NOSIZE | WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOSENDCHANGING);

					SetWindowPos(hwnd, WindowPlacement.HWD_BOTTOM, 0, 0, 0, 0, WindowPosition.SWP_NOSIZE
							| WindowPosition.SWP_NOMOVE | WindowPosition.SWP_NOACTIVATE | WindowPosition.SWP_NOSENDCHANGING);

				}
			}
		}


		public bool Visible
		{
			get
			{
				return IsWindowVisible(hWnd);
			}
			set
			{
				// Showing restores the maximized state recorded by the last hide; before any hide
				// m_WasMax is false, so the window is shown normal.
				if(value)
				{
					if(m_WasMax)
						ShowWindowAsync(hwnd, SW_SHOWMAXIMIZED);
					else
						ShowWindowAsync(hwnd, SW_SHOWNORMAL);
				}
				if(!value)
				{
					// The zoomed state must be read before hiding, because a hidden window's state
					// is what the next show relies on.
					m_WasMax = IsZoomed(hwnd);
					ShowWindowAsync(hwnd, SW_HIDE);
				}
			}
		}

		/// <summary>
		/// Set only when Visible is assigned false, and read when Visible is next assigned true.
		/// </summary>
		bool m_WasMax = false;

		public bool VisibleOnTaskbar
		{
			get
			{
				// Checks run from cheapest exclusion to the owner tests; the first failing rule
				// returns false.
				if(!Visible) return false;
            
				var exstyle = GetWindowLong(hwnd, GWL_EXSTYLE);
				if((exstyle & WS_EX_TOOLWINDOW) == WS_EX_TOOLWINDOW)
					return false;
				// A window carrying the "Cabinet*" property is excluded unless it also carries
				// "bIsODProps".
				if(GetProp(hwnd, "Cabinet*") != 0 && GetProp(hwnd, "bIsODProps") == 0)
					return false;
				if(GetProp(hwnd, "HideMe") != 0)
					return false;

				// WS_EX_APPWINDOW forces a taskbar entry, so the parent, owner and caption checks
				// apply only to windows without it; for example an owned dialog without that bit
				// returns false.
				if((exstyle & WS_EX_APPWINDOW) != WS_EX_APPWINDOW)
				{
					if(GetParent(hwnd) != 0)
						return false;
					if(GetWindow(hwnd, GW_OWNER) != 0)
						return false;
                
					// A window with neither a caption nor a system menu is treated as having no
					// taskbar entry.
					if((GetWindowLong(hwnd, GWL_STYLE) & WS_CAPTION)==0 && (GetWindowLong(hwnd, GWL_STYLE) & WS_SYSMENU)==0)
						return false;
				}
				return true;
			}
		}

		public int GetVWM
		{
			get
			{
				// Returns the integer stored in the window's "OD-VWM Desktop" property, which
				// GetProp gives as 0 when the property is absent.
				return GetProp(hwnd, "OD-VWM Desktop");
			}
		}

		public nint Icon
		{
			get
			{
				// Tries the small icons first and the large ones last, stopping at the first
				// non-zero handle; 0 comes back when none of the five sources has an icon.
				nint hIcon = 0;
				if(hIcon == 0)
					hIcon = SendMessage(hwnd, WM_GETICON, ICON_SMALL2, 0);
				if(hIcon == 0)
					hIcon = SendMessage(hwnd, WM_GETICON, ICON_SMALL, 0);
				if(hIcon == 0)
					hIcon = GetClassLong(hwnd, GCL_HICONSM);
				if(hIcon == 0)
					hIcon = SendMessage(hwnd, WM_GETICON, ICON_BIG, 0);
				if(hIcon == 0)
					hIcon = GetClassLong(hwnd, GCL_HICON);

				return hIcon;
			}
		}

		public static Window Find(string classname, string name)
		{
			// FindWindow returns 0 when no window matches, which becomes null here; a match gets
			// empty cached title and process.
			nint hwnd = FindWindow(classname, name);
			if(hwnd == 0)
				return null;
			else
				return new Window("", hwnd, "");
		}

		public override string ToString()
		{
			// Uses the cached title, not the live caption, and falls back to the process name when
			// that title is null or empty.
			if(!string.IsNullOrEmpty(m_Title))
			{
				return m_Title;
			}
			else
			{
				return m_Process;
			}
		}

		public Rectangle GetRect() 
		{
			Rect pos = new Rect();
			GetWindowRect(hwnd,ref pos);
			// Converts edges to position and size, e.g. left 100, top 50, right 400, bottom 250
			// gives a 300 by 200 rectangle at 100,50.
			return new Rectangle(pos.left, pos.top, pos.right-pos.left, pos.bottom-pos.top);
		}

		public void SetRect(Rectangle newRect)
		{
			// The final 1 asks MoveWindow to repaint the window after moving it.
			MoveWindow(hwnd, newRect.X, newRect.Y, newRect.Width, newRect.Height, 1);
		}

		public void Minimize()
		{
			// ai receives the user's current animation settings, while over is the same structure
			// with iMinAnimate set to 0 to turn the minimize/restore animation off.
			Win32.ANIMATIONINFO ai = new Win32.ANIMATIONINFO(); 
			ai.cbSize = Marshal.SizeOf(ai);
			Win32.ANIMATIONINFO over = new Win32.ANIMATIONINFO(); 
			over.cbSize = Marshal.SizeOf(over);
			over.iMinAnimate=0;

			Win32.SystemParametersInfo(Win32.SPI_GETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(over),
				ref over, 0);
			// SendMessage waits until the window has handled the command, so the animation is
			// switched back on only after the minimize is done.
			SendMessage(hwnd, WM_SYSCOMMAND, SC_MINIMIZE, 0);
			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
		}

		public void Maximize()
		{
			Win32.ANIMATIONINFO ai = new Win32.ANIMATIONINFO(); 
			ai.cbSize = Marshal.SizeOf(ai);
			Win32.ANIMATIONINFO over = new Win32.ANIMATIONINFO(); 
			over.cbSize = Marshal.SizeOf(over);
			over.iMinAnimate=0;
         
			Win32.SystemParametersInfo(Win32.SPI_GETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(over),
				ref over, 0);
         
			// Same animation save, disable and restore sequence as Minimize around the maximize
			// command.
			SendMessage(hwnd, WM_SYSCOMMAND, SC_MAXIMIZE, 0);

			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
		}

		public void Restore()
		{
			Win32.ANIMATIONINFO ai = new Win32.ANIMATIONINFO(); 
			ai.cbSize = Marshal.SizeOf(ai);
			Win32.ANIMATIONINFO over = new Win32.ANIMATIONINFO(); 
			over.cbSize = Marshal.SizeOf(over);
			over.iMinAnimate=0;

			Win32.SystemParametersInfo(Win32.SPI_GETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(over),
				ref over, 0);

			// Same animation save, disable and restore sequence as Minimize around the restore
			// command.
			SendMessage(hwnd, WM_SYSCOMMAND, SC_RESTORE, 0);

			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
		}
		public void Close()
		{
			// Same as picking Close on the window's system menu.
			SendMessage(hwnd, WM_SYSCOMMAND, SC_CLOSE, 0);
		}

		public void Activate()
		{
			// Restores the window if it is minimized.
			Activate(true);
		}

		public void Activate(bool bAllowRestore)
		{
			// Returning early when the window is already in front also skips the animation change.
			if(hwnd == GetForegroundWindow())
				return;

			Win32.ANIMATIONINFO ai = new Win32.ANIMATIONINFO(); 
			ai.cbSize = Marshal.SizeOf(ai);
			Win32.ANIMATIONINFO over = new Win32.ANIMATIONINFO(); 
			over.cbSize = Marshal.SizeOf(over);
			over.iMinAnimate=0;
			Win32.SystemParametersInfo(Win32.SPI_GETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(over),
				ref over, 0);
			// Passing 0 for the process id asks only for the thread ids of the two windows.
			var ForeThread = GetWindowThreadProcessId(GetForegroundWindow(), 0);
			var AppThread = GetWindowThreadProcessId(hwnd, 0);

			// With bAllowRestore false a minimized window is brought forward without being
			// restored.
			if(IsIconic(hwnd) && bAllowRestore)
				SendMessage(hwnd, WM_SYSCOMMAND, SC_RESTORE, 0);

			// Attaching the foreground thread's input to this window's thread lets
			// SetForegroundWindow take effect across threads; the attachment is removed right
			// after.
			if(ForeThread != AppThread)
			{
				AttachThreadInput(ForeThread, AppThread, 1);
				SwitchToThisWindow(hwnd, true);
				SetForegroundWindow(hwnd);
				AttachThreadInput(ForeThread, AppThread, 0);
			}
			else
			{
				SwitchToThisWindow(hwnd, true);

			}
			
			// SwitchToThisWindow is called again after both branches, so it runs at least twice on
			// every path that gets past the early return.
			SwitchToThisWindow(hwnd, true);
			if(IsIconic(hwnd) && bAllowRestore)
			{
                
			}
			else if(!Visible)
			{
				ShowWindowAsync(hwnd, SW_SHOW);
			}
			// The user's saved animation settings are put back on every path past the early
			// return.
			Win32.SystemParametersInfo(Win32.SPI_SETANIMATION, Marshal.SizeOf(ai),
				ref ai, 0);
		}
	}
}
