using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels.Skinning;
using Xunit;

// One X display and one dock stand-in serve every test, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	static class Ui
	{
		/// <summary>
		/// Runs the message loop until the condition holds; false on time-out.
		/// </summary>
		public static bool Pump(Func<bool> until, int timeoutMs = 5000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!until())
			{
				if (watch.ElapsedMilliseconds > timeoutMs)
					return false;
				Application.DoEvents();
				Thread.Sleep(5);
			}
			return true;
		}

		public static void Wait(int ms)
		{
			Pump(() => false, ms);
		}
	}

	/// <summary>
	/// The stand-in programs a test needs: the dock (whose printed lines it reads) and xclock
	/// windows.
	/// </summary>
	static class Desktop
	{
		static Process DockProcess;
		static readonly List<string> DockLines = new List<string>();

		public static string Root
		{
			get
			{
				string dir = AppDomain.CurrentDomain.BaseDirectory;
				while (!File.Exists(Path.Combine(dir, "ObjectDock.slnx")))
					dir = Path.GetDirectoryName(dir.TrimEnd(Path.DirectorySeparatorChar));
				return dir;
			}
		}

		[DllImport("user32.dll", EntryPoint = "FindWindow")]
		public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll")]
		public static extern IntPtr GetForegroundWindow();

		public static bool DockRunning
		{
			get { return FindWindow("ObjectDockServer", null) != IntPtr.Zero; }
		}

		/// <summary>
		/// Ends the dock stand-in it started before, then starts a fresh one with the sample
		/// settings.
		/// </summary>
		public static void StartDock()
		{
			StopDock();
			lock (DockLines)
				DockLines.Clear();
			ProcessStartInfo start = new ProcessStartInfo(Path.Combine(Root, "stubs/build/dockstandin"), Path.Combine(Root, "stubs/dock/settings.txt"))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true
			};
			DockProcess = Process.Start(start);
			DockProcess.OutputDataReceived += (s, e) => { if (e.Data != null) lock (DockLines) DockLines.Add(e.Data); };
			DockProcess.BeginOutputReadLine();
			Assert.True(Ui.Pump(() => DockRunning));
		}

		/// <summary>
		/// Ends a process that a helper started, if any and still running, and waits until it is gone.
		/// </summary>
		static void End(Process p)
		{
			if (p == null)
				return;
			if (!p.HasExited)
				p.Kill();
			p.WaitForExit();
		}

		public static void StopDock()
		{
			End(DockProcess);
			Assert.True(Ui.Pump(() => !DockRunning));
		}

		public static bool DockPrinted(string text)
		{
			lock (DockLines)
				return DockLines.Exists(line => line.Contains(text));
		}

		static List<Process> Clocks = new List<Process>();

		/// <summary>
		/// Ends the clocks its previous call started, then starts one window for each title and
		/// waits for them.
		/// </summary>
		public static List<Process> StartClocks(params string[] titles)
		{
			Clocks.ForEach(End);
			List<Process> clocks = Clocks = new List<Process>();
			for (int i = 0; i < titles.Length; i++)
			{
				clocks.Add(Process.Start("xclock", "-geometry 120x120+" + (40 + i * 150) + "+40 -title \"" + titles[i] + "\""));
				string title = titles[i];
				Assert.True(Ui.Pump(() => FindWindow(null, title) != IntPtr.Zero));
			}
			return clocks;
		}

		static Process CoverProcess;

		/// <summary>
		/// Ends the cover it started before (left by a failed test), then starts a black window
		/// titled "cover" over the area and waits for it.
		/// </summary>
		public static Process Cover(Rectangle area)
		{
			End(CoverProcess);
			Process cover = CoverProcess = Process.Start("xlogo", "-bg black -fg black -title cover -geometry " + area.Width + "x" + area.Height + "+" + area.X + "+" + area.Y);
			Assert.True(Ui.Pump(() => FindWindow(null, "cover") != IntPtr.Zero));
			return cover;
		}
	}

	/// <summary>
	/// A skin folder of its own for a test: solid images written as png, restored on Dispose.
	/// </summary>
	sealed class TempSkins : IDisposable
	{
		readonly string Previous = Skinning.SkinFolder;
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "skins-" + Guid.NewGuid().ToString("N"));

		public TempSkins()
		{
			Directory.CreateDirectory(Folder);
			Skinning.SkinFolder = Folder;
			SkinFactory.ReloadSkin();
		}

		public void Add(string file, Color color, int width = 30, int height = 20)
		{
			using (Bitmap b = new Bitmap(width, height))
			{
				using (Graphics g = Graphics.FromImage(b))
					g.Clear(color);
				b.Save(Path.Combine(Folder, file), System.Drawing.Imaging.ImageFormat.Png);
			}
		}

		public void Dispose()
		{
			Skinning.SkinFolder = Previous;
			SkinFactory.ReloadSkin();
			Jalmetro.Common.RenderPanels.SkinControl.NeedReloadReference_Global++;
			Directory.Delete(Folder, true);
		}
	}
}
