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
			foreach (Process clock in Clocks)
				if (!clock.HasExited)
					clock.Kill();
		}

		static string[] TaskList(int direction)
		{
			return new[] { "/tasklist", "xclock.exe", Icon.X.ToString(), Icon.Y.ToString(), Icon.Width.ToString(), Icon.Height.ToString(), "0", "0", direction.ToString() };
		}

		static TaskTray OpenTray()
		{
			TaskTray tray = null;
			Assert.True(Ui.Pump(() => (tray = Application.OpenForms.OfType<TaskTray>().FirstOrDefault()) != null && !tray.FadingInProgess));
			return tray;
		}

		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		static void Raise(Control control, string method, EventArgs e)
		{
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { e });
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
			Assert.Equal(Icon.Right + 5, tray.Left);
			Assert.Equal(Icon.Y + Icon.Height / 2 - tray.Height / 2, tray.Top);
		}

		[Fact]
		public void WrongInputOpensNothingAndNoWindowsCloseTheTray()
		{
			Server.ProcessArgs(new[] { "/tasklist", "xclock.exe", "1", "2" });
			string[] args = TaskList(0);
			args[3] = "high";
			Server.ProcessArgs(args);
			Assert.False(TrayManager.Active);

			args = TaskList(0);
			args[1] = "nosuchprogram.exe";
			Server.ProcessArgs(args);
			Assert.True(TrayManager.Active);
			Assert.True(Ui.Pump(() => !TrayManager.Active));
		}

		[Fact]
		public void ClickingATileSwitchesToItsWindowAndClosesTheTray()
		{
			Win32.GlobalAddAtom("AppListShowing_xclock.exe");
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
			TaskItem tile = tray.TrayItems.OfType<TaskItem>().First(t => t.ToString().EndsWith("clock two"));
			Raise(Field<SkinControl>(tile, "ThumbnailButton"), "OnMouseClick", new MouseEventArgs(MouseButtons.Left, 1, 20, 60, 0));
			Assert.Equal(Desktop.FindWindow(null, "clock two"), Desktop.GetForegroundWindow());
			Assert.True(Ui.Pump(() => tray.IsDisposed));
			Assert.Equal(0, Win32.GlobalFindAtom("AppListShowing_xclock.exe"));
		}

		[Fact]
		public void CloseButtonClosesTheWindowAndTheLastTileClosesTheTray()
		{
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
			foreach (TaskItem tile in tray.TrayItems.OfType<TaskItem>().ToArray())
			{
				Raise(Field<SkinControl>(tile, "ThumbnailButton"), "OnMouseEnter", EventArgs.Empty);
				Raise(Field<SkinControl>(tile, "CloseWindowButton"), "OnClick", EventArgs.Empty);
			}
			Assert.True(Clocks.All(c => c.WaitForExit(5000)));
			Assert.True(Ui.Pump(() => tray.IsDisposed));
		}

		[Fact]
		public void MouseAwayClosesTheTrayAndReleasesTheDock()
		{
			Server.ProcessArgs(TaskList(0));
			TaskTray tray = OpenTray();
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
			Assert.True(Ui.Pump(() => closed, 5000));
		}

		[Fact]
		public void WithoutTheDockTheProgramEndsAtOnce()
		{
			Desktop.StopDock();
			MethodInfo main = typeof(Server).Assembly.GetType("ObjectDockTray.Program").GetMethod("MainReal", BindingFlags.Static | BindingFlags.NonPublic);
			Stopwatch watch = Stopwatch.StartNew();
			main.Invoke(null, new object[] { TaskList(0) });
			Assert.True(watch.ElapsedMilliseconds < 3000);
			Assert.False(TrayManager.Active);
		}
	}
}
