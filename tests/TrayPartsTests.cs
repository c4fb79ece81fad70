/*
 * Checks tray parts on their own: the fly-up and all-in-one window lists against two running clock
 * windows, registry round trips through SettingsHelp under a test key, command-line splitting, and
 * the error log. TrayWindowListTests starts the clocks in a field initialiser. Each fact therefore
 * gets fresh processes, which Dispose kills.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ObjectDockTray;
using ObjectDockTray.Helpers;
using ODUI.Utils;
using Xunit;

namespace Tests
{
	public class TrayWindowListTests : IDisposable
	{
		readonly List<Process> Clocks = Desktop.StartClocks("clock one", "clock two");

		public void Dispose()
		{
			foreach (Process clock in Clocks)
				clock.Kill();
		}

		[Fact]
		public void FlyUpShowsOneItemPerWindowAndHidesWhenTheMouseLeaves()
		{
			// The cursor starts inside the 48 pixel icon area so the fly-up stays open until it
			// leaves.
			Cursor.Position = new Point(310, 510);
			FlyUpTaskTray flyup = new FlyUpTaskTray("xclock.exe", new Rectangle(300, 500, 48, 48), IntPtr.Zero, 0);
			Func<TaskTrayItem[]> items = () => Application.OpenForms.OfType<TaskTrayItem>().ToArray();
			// Two windows give two items, each fully faded in and owned by the fly-up.
			Assert.True(Ui.Pump(() => items().Length == 2 && items().All(i => i.OpacityReal == 1)));
			Assert.True(items().All(i => i.Owner == flyup));
			// Moving the cursor away disposes the fly-up together with its items.
			Cursor.Position = new Point(1000, 100);
			Assert.True(Ui.Pump(() => flyup.IsDisposed && items().Length == 0));
		}

		[Fact]
		public void AllInOneListsTheWindowsAndEndsTheApplicationWhenClosed()
		{
			AllinOneTaskTray tray = new AllinOneTaskTray("xclock.exe");
			Control list = (Control)typeof(AllinOneTaskTray).GetField("flowLayoutPanel1", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(tray);
			// The list panel already holds one control per clock window when the tray is built.
			Assert.Equal(2, list.Controls.Count);
			Assert.True(Ui.Pump(() => tray.OpacityReal == 1));
			bool timedOut = false;
			Timer close = new Timer() { Interval = 50 };
			close.Tick += delegate { close.Stop(); tray.Close(); };
			// The guard ends the loop after 10 seconds if closing the tray never does, and records
			// the timeout.
			Timer guard = new Timer() { Interval = 10000 };
			guard.Tick += delegate { guard.Stop(); timedOut = true; Application.ExitThread(); };
			close.Start();
			guard.Start();
			// The message loop ends only when closing the tray ends the application.
			Application.Run();
			guard.Stop();
			Assert.False(timedOut);
			Assert.True(tray.IsDisposed);
		}
	}

	public class TraySettingsTests
	{
		const string Key = "SOFTWARE\\Jalmetro\\ObjectDock\\Tray\\Tests";

		[Fact]
		public void ValuesRoundTripThroughTheRegistry()
		{
			SettingsHelp.SaveCU(Key, "Names", new[] { "a", "b c" });
			Assert.Equal(new[] { "a", "b c" }, SettingsHelp.LoadCU(Key, "Names", new string[0]));
			SettingsHelp.SaveCU(Key, "Flag", true);
			// A bool is stored as the string 1 and read back as true by the bool overload.
			Assert.Equal("1", SettingsHelp.LoadCU(Key, "Flag", ""));
			Assert.True(SettingsHelp.LoadCU(Key, "Flag", false));
			SettingsHelp.SaveCU(Key, "Flag", false);
			Assert.False(SettingsHelp.LoadCU(Key, "Flag", true));
			SettingsHelp.SaveCU(Key, "Ints", new[] { 1, 258 });
			// Two ints are stored as 8 bytes, 4 each, and read back as ints.
			Assert.Equal(8, SettingsHelp.LoadCU(Key, "Ints", new byte[0]).Length);
			Assert.Equal(new[] { 1, 258 }, SettingsHelp.LoadCU(Key, "Ints", new int[0]));
			SettingsHelp.DeleteValueCU(Key, "Names");
			// Once the value is deleted, loading returns the default passed in.
			Assert.Equal(new[] { "x" }, SettingsHelp.LoadCU(Key, "Names", new[] { "x" }));
			SettingsHelp.DeleteKeyCU("SOFTWARE\\Jalmetro\\ObjectDock\\Tray", "Tests");
			// After the key is deleted, GetKey returns null for it.
			Assert.Null(SettingsHelp.GetKey(Microsoft.Win32.Registry.CurrentUser, Key, false, false));
		}

		[Fact]
		public void PassedParametersAreDeletedWhenEmpty()
		{
			// An empty array, or a null flat string, removes the stored value. Reading back then
			// gives an empty array or an empty string.
			Settings.PassedParameters = new[] { "/retracttasklist", "x" };
			Assert.Equal(2, Settings.PassedParameters.Length);
			Settings.PassedParameters = new string[0];
			Assert.Empty(Settings.PassedParameters);
			Settings.PassedParametersFlat = "/tasklist";
			Settings.PassedParametersFlat = null;
			Assert.Equal("", Settings.PassedParametersFlat);
		}

		[Fact]
		public void CommandLineToArgsFollowsWindowsQuoting()
		{
			// Quotes group text that contains spaces, a backslash before a quote gives a literal
			// quote, and other backslashes stay. An empty line gives no arguments.
			Assert.Equal(new[] { "/tasklist", "my app.exe", "1", "a\"b", "c\\d" }, Server.CommandLineToArgs("/tasklist \"my app.exe\" 1 a\\\"b c\\d"));
			Assert.Empty(Server.CommandLineToArgs(""));
		}
	}

	public class ErrorLogTests
	{
		[Fact]
		public void LogAppendsAnEntry()
		{
			// Deleting first means the log holds only the entries written here.
			File.Delete(Error.ErrorLogFullPath);
			Error.Log("Startup", "first");
			try
			{
				throw new InvalidOperationException("broken");
			}
			catch (Exception ex)
			{
				Error.Log(ex);
			}
			string log = File.ReadAllText(Error.ErrorLogFullPath);
			Assert.Contains("Context:\tStartup", log);
			Assert.Contains("Message:\tfirst", log);
			Assert.Contains("Exception:\tbroken", log);
			Assert.Contains("Exception Type:\tSystem.InvalidOperationException", log);
		}

		[Fact]
		public void TrunkKeepsTheLastLinesOncePastTheLimit()
		{
			Directory.CreateDirectory(Error.ErrorLogFolder);
			string[] lines = Enumerable.Range(0, 3000).Select(i => "line " + i + new string('x', 100)).ToArray();
			File.WriteAllLines(Error.ErrorLogFullPath, lines.Take(1000).ToArray());
			Error.TrunkErrorLog();
			Assert.Equal(1000, File.ReadAllLines(Error.ErrorLogFullPath).Length);
			File.WriteAllLines(Error.ErrorLogFullPath, lines);
			Error.TrunkErrorLog();
			string[] kept = File.ReadAllLines(Error.ErrorLogFullPath);
			Assert.Equal(2000, kept.Length);
			Assert.Equal(lines[1000], kept[0]);
			File.Delete(Error.ErrorLogFullPath);
		}
	}
}
