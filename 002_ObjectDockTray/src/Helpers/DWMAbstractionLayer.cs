using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using Jalmetro.Common.RenderPanels;

namespace ObjectDockTray.Helpers
{
	/// <summary>
	/// Thumbnails and live preview of other windows: through DWM where composition is on
	/// (Windows 7), otherwise with snapshots of the windows and by bringing the previewed window
	/// up.
	/// </summary>
	internal static class DWMAbstractionLayer
	{
		const int GW_HWNDPREV = 3;

		[DllImport("dwmapi.dll")]
		static extern int DwmRegisterThumbnail(IntPtr hwndDestination, IntPtr hwndSource, out IntPtr phThumbnailId);

		[DllImport("dwmapi.dll")]
		static extern int DwmUnregisterThumbnail(IntPtr hThumbnailId);

		[DllImport("dwmapi.dll")]
		static extern int DwmQueryThumbnailSourceSize(IntPtr hThumbnail, out Win32.SIZE pSize);

		[DllImport("dwmapi.dll", EntryPoint = "#113")]
		static extern int DwmpActivateLivePreview(int peekOn, IntPtr hPeekWindow, IntPtr hTopmostWindow, int peekType);

		[DllImport("user32.dll")]
		static extern bool PrintWindow(IntPtr hwnd, IntPtr hdcBlt, uint nFlags);

		/// <summary>
		/// Without DWM: the source window of each registered thumbnail, by thumbnail id.
		/// </summary>
		static readonly Dictionary<IntPtr, IntPtr> Sources = new Dictionary<IntPtr, IntPtr>();
		static int LastThumbnailId = 0;

		/// <summary>
		/// Without DWM: the window brought up for the preview, and the window that was just above
		/// it, to put it back under.
		/// </summary>
		static IntPtr PreviewWindow = IntPtr.Zero, PreviewWindowAbove = IntPtr.Zero;
		static bool PreviewConfirmed = false;

		public static bool DWMAvailable
		{
			get { return DWM.IsCompositionEnabled(); }
		}

		public static int RegisterThumbnail(IntPtr hwndDestination, IntPtr hwndSource, out IntPtr thumb)
		{
			if (DWMAvailable)
				return DwmRegisterThumbnail(hwndDestination, hwndSource, out thumb);
			thumb = (IntPtr)(++LastThumbnailId);
			Sources[thumb] = hwndSource;
			return 0;
		}

		public static void UnregisterThumbnail(IntPtr thumb)
		{
			if (thumb == IntPtr.Zero)
				return;
			if (DWMAvailable)
				DwmUnregisterThumbnail(thumb);
			else
				Sources.Remove(thumb);
		}

		public static int QueryThumbnailSourceSize(IntPtr thumb, out Win32.SIZE size)
		{
			if (DWMAvailable)
				return DwmQueryThumbnailSourceSize(thumb, out size);
			size = new Win32.SIZE();
			Win32.RECT rect = new Win32.RECT();
			if (!Sources.ContainsKey(thumb) || !Win32.GetWindowRect(Sources[thumb], ref rect))
				return -1;
			size.x = rect.Right - rect.Left;
			size.y = rect.Bottom - rect.Top;
			return 0;
		}

		/// <summary>
		/// A snapshot of the thumbnail's source window; null when it cannot be taken.
		/// </summary>
		public static Bitmap QueryThumbnailImage(IntPtr thumb)
		{
			Win32.SIZE size;
			if (!Sources.ContainsKey(thumb) || QueryThumbnailSourceSize(thumb, out size) != 0 || size.x <= 0 || size.y <= 0)
				return null;
			// Top-down (negative height), so the copy below reads rows with a positive stride.
			using (Bitmap32 snapshot = new Bitmap32(size.x, -size.y))
			{
				if (snapshot.Bitmap == null)
					return null;
				bool printed = PrintWindow(Sources[thumb], snapshot.GetHdc(), 0);
				snapshot.ReleaseHdc();
				// Copied, so the image outlives the DIB it was printed into.
				return printed ? new Bitmap(snapshot.Bitmap) : null;
			}
		}

		/// <summary>
		/// Starts (Enable 1) or ends (0) the preview of hwnd, keeping hwndTop above it.
		/// </summary>
		public static void ActivateLivePreview(int Enable, IntPtr hwnd, IntPtr hwndTop, int Flags)
		{
			if (DWMAvailable)
			{
				DwmpActivateLivePreview(Enable, hwnd, hwndTop, Flags);
				return;
			}
			if (PreviewWindow != IntPtr.Zero && (Enable == 0 || hwnd != PreviewWindow))
			{
				// The window goes back under the one that was above it, unless the user picked it.
				if (!PreviewConfirmed && PreviewWindowAbove != IntPtr.Zero)
					Win32.SetWindowPos(PreviewWindow, PreviewWindowAbove, 0, 0, 0, 0, Win32.SWP_NOSIZE | Win32.SWP_NOMOVE | Win32.SWP_NOACTIVATE);
				PreviewWindow = PreviewWindowAbove = IntPtr.Zero;
			}
			PreviewConfirmed = false;
			if (Enable == 0 || hwnd == IntPtr.Zero || hwnd == PreviewWindow)
				return;
			PreviewWindow = hwnd;
			PreviewWindowAbove = Win32.GetWindow(hwnd, GW_HWNDPREV);
			Win32.SetWindowPos(hwnd, Win32.HWND_TOP, 0, 0, 0, 0, Win32.SWP_NOSIZE | Win32.SWP_NOMOVE | Win32.SWP_NOACTIVATE);
			if (hwndTop != IntPtr.Zero)
				Win32.SetWindowPos(hwndTop, Win32.HWND_TOP, 0, 0, 0, 0, Win32.SWP_NOSIZE | Win32.SWP_NOMOVE | Win32.SWP_NOACTIVATE);
		}

		/// <summary>
		/// The user picked the previewed window: the preview's end leaves it up.
		/// </summary>
		public static void XPLivePreviewConfirmed()
		{
			PreviewConfirmed = true;
		}
	}
}
