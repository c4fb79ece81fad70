/*
 * Starts the tray process. Unless a debugger is attached, Main installs handlers for unhandled
 * exceptions and wraps MainReal. MainReal keeps to one instance through a named mutex and signals
 * an already running instance instead of starting. It also quits when the server window is absent;
 * otherwise it creates the Server and runs a message loop with no main form. On a crash, the
 * zoom-lock atoms and the atoms of each task in TasksToRemoveOnCrash are cleared and the exception
 * is logged once; the handlers then end the process.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ObjectDockTray.Helpers;
using ODUI.Utils;
using Jalmetro.Common.RenderPanels.Skinning;

#endregion

namespace ObjectDockTray
{
	internal static class Program
	{
		public static bool DesignMode = true;

		public static Server Server = null;
		/// <summary>
		/// Tasks that are currently visible, to remove on close
		/// </summary>
		public static List<string> TasksToRemoveOnCrash = new List<string>();

		public static bool AlreadyLoggedError = false;
		public static bool AllowExceptionDialog = true;
		private const string EnsureOnlyString = "ObjectDock||Tray";
		private static Mutex mutex;
		private static bool? EnsureOnlyResult;
		
		[STAThread]
		private static void Main(string[] args)
		{
			if (!Debugger.IsAttached)
			{
				AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
				Application.ThreadException += Application_ThreadException;
				Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
				try
				{
					MainReal(args);
				}
				catch (Exception ex)
				{
					UnlockDockFromViolentShutdown();
					ODUI.Utils.Error.Log(ex);
					try
					{
						// Keep the original stack trace when the exception is rethrown
						FieldInfo fi = typeof(Exception).GetField("_remoteStackTraceString",
						                                          BindingFlags.Instance | BindingFlags.NonPublic);
						// If the private field is not found, GetField returns null and SetValue
						// throws; the empty catch swallows that, so the rethrow still happens.
						fi.SetValue(ex, ex.StackTrace + Environment.NewLine);
					}
					catch { }
					// Set before rethrowing, so the domain's unhandled-exception handler clears
					// atoms and kills the process without logging the same exception a second
					// time.
					AlreadyLoggedError = true;
					throw (ex);
				}
			}
			else MainReal(args);
		}

		private static void MainReal(string[] args)
		{
			DesignMode = false;
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			
			// Matches, for example, "-DelayStart". The process waits one second, and if another
			// instance holds the mutex it exits without signalling it; otherwise the check below
			// returns the stored true.
			if (args.Length > 0 && args[0].ToLower().Contains("delaystart"))
			{
				Thread.Sleep(1000);

				if (!EnsureOnly())
					return;
			}
			if (!EnsureOnly())
			{
				// Window already exists - call to open settings!
				Settings.PassedParameters = args;
				// Stops at the first top-level window carrying the "ODTrayServer" property and
				// sends it Server.WM_SETDATA; returning true keeps the search going.
				Win32.EnumWindows
					(
						delegate(IntPtr hwnd, IntPtr lParam)
						{
							if (Win32.GetProp(hwnd, "ODTrayServer") == IntPtr.Zero)
								return true;
							Win32.SendMessage(hwnd, Server.WM_SETDATA, (IntPtr) 1, (IntPtr) 1);
							return false;
						}, IntPtr.Zero);
				MessageBox.Show("Already exists exiting");
				return;
			}
			
			
			// Without the server window, found by class name, the process exits before any skin or
			// Server is created.
			if (Win32.FindWindow_NoTitle("ObjectDockServer", IntPtr.Zero) == IntPtr.Zero)
				return;
			
			SkinFactory.GetSkin("TrayBack");
			SkinFactory.GetSkin("CloseButton");
			SkinFactory.GetSkin("ThumbnailBorder");
			SkinFactory.GetSkin("GlassTile");
			Server = new Server();
			Server.ProcessArgs(args);
			// No form is passed, so the loop runs until Application.Exit is called or the process
			// is killed.
			Application.Run();
		}
		
		
		private static void UnlockDockFromViolentShutdown()
		{
			Win32.GlobalKillAtom("OD_LockZoomNow");
			Win32.GlobalKillAtom("OD_LockZoomActive");

			foreach (string ODTask in TasksToRemoveOnCrash)
				Win32.GlobalKillAtom("AppListShowing_" + ODTask);
			Win32.GlobalKillAtom("AppListShowing_ANY");
		}
		
		
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			UnlockDockFromViolentShutdown();

			if (!AlreadyLoggedError)
			{
				AlreadyLoggedError = true;
				ODUI.Utils.Error.Log((Exception)e.ExceptionObject);
				if (AllowExceptionDialog)
				{
					string DisplayString =
						"ObjectDock's Settings Editor experienced an error, please try again.";
					if (!((Exception)e.ExceptionObject).ToString().ToLower().Contains("accessviolationexception"))
						DisplayString += "\n\n" + ((Exception)e.ExceptionObject).ToString();
				}
			}
			Process.GetCurrentProcess().Kill();
		}

		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			UnlockDockFromViolentShutdown();

			if (!AlreadyLoggedError)
			{
				AlreadyLoggedError = true;
				ODUI.Utils.Error.Log(e.Exception);
				if (AllowExceptionDialog)
				{
					string DisplayString =
						"ObjectDock's Settings Editor experienced an error, please try again.";
					if (!e.Exception.ToString().ToLower().Contains("accessviolationexception"))
						DisplayString += "\n\n" + e.Exception.ToString();
				}
			}
			Process.GetCurrentProcess().Kill();
		}
		
		private static bool EnsureOnly()
		{
			try
			{
				// Locks on the constant string. Only the first call creates the mutex and tries it
				// with a zero timeout, so a mutex held elsewhere yields false at once; later calls
				// return the stored result.
				lock (EnsureOnlyString)
				{
					//if true, it's already been through once
					if (mutex != null)
						return EnsureOnlyResult.Value;

					//use a mutex to make sure that only one instance
					//of the tray is run
					string mutexName = EnsureOnlyString;

					//make the mutex
					mutex = new Mutex(false, mutexName);

					//do the one-time lock
					EnsureOnlyResult = mutex.WaitOne(0, false);

					//indicate to the user whether the mutex has been obtained
					return EnsureOnlyResult.Value;
				}
			}
			catch
			{
				// Any exception, such as an abandoned mutex, lets this instance run. If it came
				// after the mutex was created, later calls find no stored result, so .Value throws
				// and this catch again returns true.
				return true;
			}
		}
		
	}
}
