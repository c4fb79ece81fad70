/*
 * Drives the tray program end to end against a running dock process and two clock windows.
 * ProcessArgs receives the arguments the dock would send, and the trays it opens are found among
 * the open forms. Facts move the real pointer and click through xdotool. They then pump messages
 * until trays close, windows restack or the dock prints the expected line. Dispose closes any open
 * tray and waits for TrayManager to report none active before it disposes the server, stops the
 * dock and kills the clocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels;
using ObjectDockTray;
using ObjectDockTray.Controls;
using ObjectDockTray.Helpers;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The tray program as Program and Server join it, against xclock windows and the dock
	/// stand-in.
	/// </summary>
	public class TrayTests : IDisposable
	{
		/// <summary>
		/// The dock icon the tray opens from: 48 pixels square at (300, 500).
		/// </summary>
		static readonly Rectangle Icon = new Rectangle(300, 500, 48, 48);
		readonly Server Server;
		readonly List<Process> Clocks;

		public TrayTests()
		{
			Desktop.StartDock();
			Clocks = Desktop.StartClocks("clock one", "clock two");
			// The mouse rests on the dock icon, as when the dock opens the tray.
			Cursor.Position = new Point(Icon.X + 10, Icon.Y + 10);
			Server = new Server();
		}

		public void Dispose()
		{
			foreach (TaskTray open in Application.OpenForms.OfType<TaskTray>().ToArray())
				open.Close();
			Assert.True(Ui.Pump(() => !TrayManager.Active));
			Server.Dispose();
			Desktop.StopDock();
			foreach (Process clock in Clocks)
				if (!clock.HasExited)
					clock.Kill();
		}

		static string[] TaskList(int direction)
		{
			// Builds /tasklist arguments: the program, the icon bounds, two zeros and the
			// direction the tray opens toward.
			return new[] { "/tasklist", "xclock.exe", Icon.X.ToString(), Icon.Y.ToString(), Icon.Width.ToString(), Icon.Height.ToString(), "0", "0", direction.ToString() };
		}

		static TaskTray OpenTray()
		{
			TaskTray tray = null;
			// Waits for a tray to appear and finish fading in, so its position and opacity are
			// final.
			Assert.True(Ui.Pump(() => (tray = Application.OpenForms.OfType<TaskTray>().FirstOrDefault()) != null && !tray.FadingInProgess));
			return tray;
		}

		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		static TaskItem Tile(TaskTray tray, string title)
		{
			// A tile's ToString ends with its window title, which is how the tile is picked out.
			return tray.TrayItems.OfType<TaskItem>().First(t => t.ToString().EndsWith(title));
		}

		/// <summary>
		/// Moves the real pointer (Mono warps it, so X sends motion and crossing events) to the
		/// middle of the control.
		/// </summary>
		static void PointAt(Control control)
		{
			Rectangle area = control.RectangleToScreen(control.ClientRectangle);
			Cursor.Position = new Point(area.X + area.Width / 2, area.Y + area.Height / 2);
		}

		static void ClickMouse()
		{
			using (Process click = Process.Start("xdotool", "click 1"))
				click.WaitForExit();
		}

		/// <summary>
		/// Whether the top-level window is stacked above the other one.
		/// </summary>
		static bool Above(IntPtr window, IntPtr other)
		{
			List<IntPtr> stack = new List<IntPtr>();
			// EnumWindows lists top-level windows from the top of the stacking order down, so a
			// lower index means a higher window.
			Win32.EnumWindows((hwnd, lParam) => { stack.Add(hwnd); return true; }, IntPtr.Zero);
			return stack.IndexOf(window) < stack.IndexOf(other);
		}

		[Fact]
		public void TaskListOpensOneTilePerWindowBesideTheIcon()
		{
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
			string[] titles = tray.TrayItems.OfType<TaskItem>().Select(t => t.ToString().Split(new[] { "WindowTitle: " }, StringSplitOptions.None)[1]).OrderBy(t => t).ToArray();
			Assert.Equal(new[] { "clock one", "clock two" }, titles);
			// Up: centred over the icon, 5 pixels above it.
			Assert.Equal(Icon.X + Icon.Width / 2 - tray.Width / 2, tray.Left);
			// With the tray's height h, the top works out to 500 − h − 5.
			Assert.Equal(Icon.Top - tray.Height - 5, tray.Top);
			Assert.Equal(1.0, tray.OpacityReal);
			// A second request for the same task opens nothing more.
			Server.ProcessArgs(TaskList(0));
			Assert.Equal(1, TrayManager.TrayCount);
		}

		[Fact]
		public void TrayOpensOnTheSideTheDirectionNames()
		{
			Server.ProcessArgs(TaskList(2));
			TaskTray tray = OpenTray();
			// Direction 2 places the tray 5 pixels right of the icon, at x 353, centred on the
			// icon's height.
			Assert.Equal(Icon.Right + 5, tray.Left);
			Assert.Equal(Icon.Y + Icon.Height / 2 - tray.Height / 2, tray.Top);
		}

		[Fact]
		public void WrongInputOpensNothingAndNoWindowsCloseTheTray()
		{
			// Too few arguments, or a word in place of a number in the icon bounds, are dropped
			// without opening a tray.
			Server.ProcessArgs(new[] { "/tasklist", "xclock.exe", "1", "2" });
			string[] args = TaskList(0);
			args[3] = "high";
			Server.ProcessArgs(args);
			Assert.False(TrayManager.Active);

			args = TaskList(0);
			args[1] = "nosuchprogram.exe";
			// A program with no windows still opens a tray, which closes by itself.
			Server.ProcessArgs(args);
			Assert.True(TrayManager.Active);
			Assert.True(Ui.Pump(() => !TrayManager.Active));
		}

		[Fact]
		public void RestingOnATilePreviewsItsWindowAndMovingOffPutsItBack()
		{
			IntPtr clock = Desktop.FindWindow(null, "clock one");
			Win32.RECT area = new Win32.RECT();
			Win32.GetWindowRect(clock, ref area);
			// A black cover window over clock one shows whether the snapshot comes from the window
			// itself or from the screen.
			Process cover = Desktop.Cover(Rectangle.FromLTRB(area.Left, area.Top, area.Right, area.Bottom));
			try
			{
				IntPtr coverWindow = Desktop.FindWindow(null, "cover");
				Server.ProcessArgs(TaskList(0));
				TaskTray tray = OpenTray();
				TaskItem tile = Tile(tray, "clock one");
				// The covered clock's snapshot is its white face, not the black window over it.
				Bitmap snapshot = (Bitmap)Field<DWMThumbnail>(tile, "Thumbnail").Image;
				Assert.True(snapshot.GetPixel(snapshot.Width / 4, snapshot.Height / 4).GetBrightness() > 0.9f);
				Assert.True(Above(coverWindow, clock));
				// Resting on the tile raises the clock above the cover. Returning to the icon puts
				// it back underneath without closing the tray.
				PointAt(Field<SkinControl>(tile, "ThumbnailButton"));
				Assert.True(Ui.Pump(() => Above(clock, coverWindow)));
				Cursor.Position = new Point(Icon.X + 10, Icon.Y + 10);
				Assert.True(Ui.Pump(() => Above(coverWindow, clock)));
				Assert.False(tray.IsDisposed);
				// Given another window of the same size, the tile shows that one's snapshot.
				tile.SetWindow(coverWindow);
				snapshot = (Bitmap)Field<DWMThumbnail>(tile, "Thumbnail").Image;
				Assert.True(snapshot.GetPixel(snapshot.Width / 4, snapshot.Height / 4).GetBrightness() < 0.1f);
			}
			finally
			{
				cover.Kill();
			}
		}

		[Fact]
		public void ClickingATileSwitchesToItsWindowAndClosesTheTray()
		{
			// The atom marks the list as showing for xclock.exe, and switching to a window removes
			// it.
			Win32.GlobalAddAtom("AppListShowing_xclock.exe");
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
			PointAt(Field<SkinControl>(Tile(tray, "clock two"), "ThumbnailButton"));
			ClickMouse();
			Assert.True(Ui.Pump(() => tray.IsDisposed));
			Assert.Equal(Desktop.FindWindow(null, "clock two"), Desktop.GetForegroundWindow());
			Assert.Equal(0, Win32.GlobalFindAtom("AppListShowing_xclock.exe"));
		}

		[Fact]
		public void CloseButtonClosesTheWindowAndTheLastTileClosesTheTray()
		{
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
			for (int i = 0; i < Clocks.Count; i++)
			{
				TaskItem tile = tray.TrayItems.OfType<TaskItem>().First();
				// The tile's private hwnd leads to the clock process that has to exit after the
				// close click.
				Process clock = Clocks.First(c => c.Id == Win32.GetWindowProcessId(Field<IntPtr>(tile, "hwnd")));
				SkinControl close = Field<SkinControl>(tile, "CloseWindowButton");
				PointAt(Field<SkinControl>(tile, "ThumbnailButton"));
				Assert.True(Ui.Pump(() => close.Visible));
				// Anchored to the top right, 9 pixels from the tile's edge as designed.
				Assert.Equal(9, close.Parent.ClientSize.Width - close.Right);
				PointAt(close);
				ClickMouse();
				Assert.True(Ui.Pump(() => clock.HasExited));
				Assert.True(Ui.Pump(() => tile.Parent == null || tray.IsDisposed));
			}
			Assert.True(Ui.Pump(() => tray.IsDisposed));
		}

		[Fact]
		public void MouseAwayClosesTheTrayAndReleasesTheDock()
		{
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
			// These atoms mark the list as showing and the dock's zoom as locked. Closing the tray
			// because the mouse left removes both and sends the dock a message with the cursor's
			// 1000, 100.
			Win32.GlobalAddAtom("AppListShowing_ANY");
			Win32.GlobalAddAtom("OD_LockZoomActive");
			Cursor.Position = new Point(1000, 100);
			Assert.True(Ui.Pump(() => tray.IsDisposed));
			Assert.Equal(0, Win32.GlobalFindAtom("AppListShowing_ANY"));
			Assert.Equal(0, Win32.GlobalFindAtom("OD_LockZoomActive"));
			Assert.True(Ui.Pump(() => Desktop.DockPrinted("message 0x4f4 wParam 1000 lParam 100")));
		}

		[Fact]
		public void RetractClosesTheTrayFromArgumentsOrMessages()
		{
			MethodInfo wndProc = typeof(Server).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
			Server.ProcessArgs(new[] { "/retracttasklist", "xclock.exe" });
			Assert.True(Ui.Pump(() => tray.IsDisposed));

			Server.ProcessArgs(TaskList(0));
			tray = OpenTray();
			Settings.PassedParameters = new[] { "/retracttasklist", "xclock.exe" };
			// Message 2247 makes the server act on PassedParameters and 2248 on
			// PassedParametersFlat; each is cleared after use.
			wndProc.Invoke(Server, new object[] { Message.Create(Server.Handle, 2247, IntPtr.Zero, IntPtr.Zero) });
			Assert.True(Ui.Pump(() => tray.IsDisposed));
			Assert.Empty(Settings.PassedParameters);

			Server.ProcessArgs(TaskList(0));
			tray = OpenTray();
			Settings.PassedParametersFlat = "/retracttasklist \"xclock.exe\"";
			wndProc.Invoke(Server, new object[] { Message.Create(Server.Handle, 2248, IntPtr.Zero, IntPtr.Zero) });
			Assert.True(Ui.Pump(() => tray.IsDisposed));
			Assert.Equal("", Settings.PassedParametersFlat);
		}

		[Fact]
		public void ServerEndsWhenTheDockGoesAway()
		{
			bool closed = false;
			Server.FormClosed += delegate { closed = true; };
			Desktop.StopDock();
			// When the dock goes away, the server window closes within 5 seconds.
			Assert.True(Ui.Pump(() => closed, 5000));
		}

		[Fact]
		public void WithoutTheDockTheProgramEndsAtOnce()
		{
			Desktop.StopDock();
			// Without the dock, MainReal must return within 3 seconds and open no tray.
			MethodInfo main = typeof(Server).Assembly.GetType("ObjectDockTray.Program").GetMethod("MainReal", BindingFlags.Static | BindingFlags.NonPublic);
			Stopwatch watch = Stopwatch.StartNew();
			main.Invoke(null, new object[] { TaskList(0) });
			Assert.True(watch.ElapsedMilliseconds < 3000);
			Assert.False(TrayManager.Active);
		}
	}
}
