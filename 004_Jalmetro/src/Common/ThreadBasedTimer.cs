using System;
using System.Threading;

namespace Jalmetro.Common
{
	/// <summary>
	/// A timer that ticks on a worker thread, so a busy UI thread does not delay it. Tick handlers
	/// must use Invoke to touch controls. Interval may change while the timer runs.
	/// </summary>
	public class ThreadBasedTimer
	{
		volatile bool Running = false;
		Thread Worker = null;

		public event EventHandler Tick;

		/// <summary>
		/// Milliseconds between ticks.
		/// </summary>
		public volatile int Interval = 100;

		public void Start()
		{
			if (Running)
				return;
			Running = true;
			Worker = new Thread(Run);
			Worker.IsBackground = true;
			Worker.Start();
		}

		public void Stop()
		{
			Running = false;
		}

		void Run()
		{
			Thread me = Thread.CurrentThread;
			// A Stop followed by a Start makes a new worker, so this one ends.
			while (Running && Worker == me)
			{
				Thread.Sleep(Math.Max(1, Interval));
				if (!Running || Worker != me)
					break;
				if (Tick != null)
					Tick(this, new EventArgs());
			}
		}
	}
}
