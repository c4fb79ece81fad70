using System;
using System.Collections.Generic;
using ObjectDockTray.Helpers;

namespace Solnetro
{
	/// <summary>
	/// The top-level windows, top of the z-order first.
	/// </summary>
	public class WindowsList : List<Window>
	{
		public WindowsList()
		{
			Win32.EnumWindows((hwnd, lParam) =>
			{
				Add(new Window(hwnd));
				return true;
			}, IntPtr.Zero);
		}
	}
}
