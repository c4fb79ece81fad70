using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Jalmetro.Common.RenderPanels.Animation
{
	/// <summary>
	/// One timer shared by many animations: every element started on it takes a step on each tick.
	/// The timer runs only while some element is moving.
	/// </summary>
	public class AnimationTimer
	{
		int Interval;
		Timer Timer = null;
		List<AnimationElement> Running = new List<AnimationElement>();

		public AnimationTimer(int Interval)
		{
			this.Interval = Interval;
		}

		internal void Start(AnimationElement Element)
		{
			if (!Running.Contains(Element))
				Running.Add(Element);
			// Created on first use, on the thread that starts the first animation.
			if (Timer == null)
			{
				Timer = new Timer();
				Timer.Interval = Interval;
				Timer.Tick += Timer_Tick;
			}
			Timer.Start();
		}

		void Timer_Tick(object sender, EventArgs e)
		{
			foreach (AnimationElement element in Running.ToArray())
				if (!element.Step())
					Running.Remove(element);
			if (Running.Count == 0)
				Timer.Stop();
		}
	}
}
