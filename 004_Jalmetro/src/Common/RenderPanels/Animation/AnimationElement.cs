using System;
using System.Windows.Forms;

namespace Jalmetro.Common.RenderPanels.Animation
{
	/// <summary>
	/// A value from 0 to 255 that moves toward its target over a fixed number of timer steps.
	/// </summary>
	public class AnimationElement
	{
		AnimationTimer Timer;
		Control Owner;
		int Frames;
		int From, To, Frame;

		public event EventHandler Tick;

		public AnimationElement(AnimationTimer Timer, Control Owner, int Frames, int Initial)
		{
			this.Timer = Timer;
			this.Owner = Owner;
			this.Frames = Math.Max(1, Frames);
			Reset(Initial);
		}

		double Progress
		{
			get { return (double)Frame / Frames; }
		}

		/// <summary>
		/// The value with ease-out: it moves quickly at first and slows near the target.
		/// </summary>
		public int Value
		{
			get
			{
				double t = Progress;
				return From + (int)Math.Round((To - From) * (1 - (1 - t) * (1 - t)));
			}
		}

		/// <summary>
		/// The value moving in equal steps.
		/// </summary>
		public int ValueNoCurve
		{
			get { return From + (int)Math.Round((To - From) * Progress); }
		}

		/// <summary>
		/// The target value.
		/// </summary>
		public int ToPublic
		{
			get { return To; }
		}

		public void TransitionTo(int Target)
		{
			if (Target == To && Frame >= Frames)
				return;
			From = ValueNoCurve;
			To = Target;
			Frame = 0;
			Timer.Start(this);
		}

		/// <summary>
		/// Jumps to Value at once, ending any transition.
		/// </summary>
		public void Reset(int Value)
		{
			From = To = Value;
			Frame = Frames;
		}

		public void OnTick(object sender, EventArgs e)
		{
			if (Tick != null)
				Tick(sender, e);
		}

		/// <summary>
		/// One timer step; false once the target is reached or the owner is gone.
		/// </summary>
		internal bool Step()
		{
			if (Owner != null && Owner.IsDisposed)
				return false;
			if (Frame >= Frames)
				return false;
			Frame++;
			OnTick(this, new EventArgs());
			return Frame < Frames;
		}
	}
}
