using System;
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
