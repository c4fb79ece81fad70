/*
 * Tracks the open trays. Trays holds every one, and TrayIDs maps each task name to its tray, so
 * one name never gets a second tray. Opening a task tray registers it, hooks its closing events
 * and raises process priority, then positions, renders and fades it in. Closing removes the tray
 * from both collections. Once none remain, priority drops back to Normal, the global list-showing
 * atoms are cleared and mouse moves are posted to the server window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ObjectDockTray.Helpers;

namespace ObjectDockTray
{
	internal static class TrayManager
	{
		private const int WM_POSTMOUSEMOVE = 0x4F4;

		private static readonly Dictionary<string, Tray> TrayIDs = new Dictionary<string, Tray>();
		private static readonly List<Tray> Trays = new List<Tray>();

		public static int TrayCount
		{
			get { return Trays.Count; }
		}

		public static bool Active
		{
			get { return TrayCount > 0; }
		}

		private static void InitalizeTray(Tray NewTray)
		{
			Trays.Add(NewTray);
			// The lambda captures the tray itself, so UnInitalizeTray gets it whatever sender is
			// raised.
			NewTray.FormClosed += (b, e) => UnInitalizeTray(NewTray);
			NewTray.FormClosing += NewTray_FormClosing;
			UpdateProcessPriority();
			NewTray.UpdateTrayPosition();
			NewTray.Invalidate2();
			NewTray.Render();
			NewTray.FadeIn();
		}

		private static void NewTray_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A count of 1 means the closing tray is the last one. The cleanup then runs a second
			// time from UnInitalizeTray once the tray has closed.
			if (Trays.Count == 1)
				RemoveAnyListShowingProps();
		}

		private static void RemoveAnyListShowingProps()
		{
			Win32.GlobalKillAtom("AppListShowing_ANY");
			Win32.GlobalKillAtom("OD_LockZoomActive");
			Win32.PostMessage(Win32.FindWindow_NoTitle("ObjectDockServer", IntPtr.Zero), WM_POSTMOUSEMOVE, (IntPtr) Control.MousePosition.X,
			                  (IntPtr) Control.MousePosition.Y);
			// The timer ticks every 10 ms for 100 ticks, about one second, and the server window
			// is looked up again on every tick. The counter drops before each post: odd counts add
			// one pixel to each coordinate and even counts send the exact position, so consecutive
			// messages always differ. The hundredth tick, at count 0, stops the timer and still
			// posts.
			int TimesToSendMessage = 100;
			Timer PostMouseMove = new Timer();
			PostMouseMove.Interval = 10;
			PostMouseMove.Tick += (b, e) =>
			                      	{
			                      		TimesToSendMessage--;
			                      		if (TimesToSendMessage <= 0)
			                      			PostMouseMove.Stop();
			                      		IntPtr hwnd = Win32.FindWindow_NoTitle("ObjectDockServer", IntPtr.Zero);
			                      		if (TimesToSendMessage%2 == 1)
			                      			Win32.PostMessage(hwnd, WM_POSTMOUSEMOVE, (IntPtr) (Control.MousePosition.X + 1), (IntPtr) (Control.MousePosition.Y + 1));
			                      		else
			                      			Win32.PostMessage(hwnd, WM_POSTMOUSEMOVE, (IntPtr) Control.MousePosition.X, (IntPtr) Control.MousePosition.Y);
			                      	};
			PostMouseMove.Start();
		}

		private static void UnInitalizeTray(Tray TrayClosing)
		{
			// Repeated calls for the same tray do nothing.
			if (!Trays.Contains(TrayClosing))
				return;
			Trays.Remove(TrayClosing);
			// Keys are gathered first because a Dictionary cannot be changed while it is being
			// enumerated.
			List<string> keysToRemove = new List<string>();
			foreach (KeyValuePair<string, Tray> item in TrayIDs)
			{
				if (item.Value == TrayClosing)
					keysToRemove.Add(item.Key);
			}
			foreach (string key in keysToRemove)
				TrayIDs.Remove(key);
			UpdateProcessPriority();
			if (!Active)
				RemoveAnyListShowingProps();
		}

		private static void UpdateProcessPriority()
		{
			System.Diagnostics.Process.GetCurrentProcess().PriorityClass =
				Active ? System.Diagnostics.ProcessPriorityClass.AboveNormal : System.Diagnostics.ProcessPriorityClass.Normal;
		}

		public static void CloseTray(string ID)
		{
			if (!TrayIDs.ContainsKey(ID))
				return;
			TrayIDs[ID].Close();
		}

		public static Tray OpenTaskTray(Rectangle Bounds, Tray.FlyoutDirection Direction, string TaskName)
		{
			// The overload below checks again, so the name is still listed only once.
			if (!Program.TasksToRemoveOnCrash.Contains(TaskName))
				Program.TasksToRemoveOnCrash.Add(TaskName);
			return OpenTaskTray(Bounds, Direction, IntPtr.Zero, IntPtr.Zero, TaskName);
		}

		public static Tray OpenTaskTray(Rectangle Bounds, Tray.FlyoutDirection Direction, IntPtr hwndToFollow, IntPtr hwndPeekParent, string TaskName)
		{
			if (!Program.TasksToRemoveOnCrash.Contains(TaskName))
				Program.TasksToRemoveOnCrash.Add(TaskName);
			// A second tray for a task that is already open is refused with null, even though the
			// name has already been recorded for crash cleanup.
			if (TrayIDs.ContainsKey(TaskName))
				return null;

			TaskTray TaskTray = new TaskTray(TaskName, Bounds, hwndToFollow, hwndPeekParent, Direction);
			TrayIDs.Add(TaskName, TaskTray);
			InitalizeTray(TaskTray);
			return TaskTray;
		}

		public static Tray OpenFolderTray(Rectangle Bounds, Tray.FlyoutDirection Direction, string FolderName)
		{
			return OpenFolderTray(Bounds, Direction, IntPtr.Zero, FolderName);
		}

		public static Tray OpenFolderTray(Rectangle Bounds, Tray.FlyoutDirection Direction, IntPtr hwndToFollow, string FolderName)
		{
			return null;
		}
	}
}
