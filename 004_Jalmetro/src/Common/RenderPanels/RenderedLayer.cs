using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalmetro.Common.Helpers;

namespace Jalmetro.Common.RenderPanels
{
	/// <summary>
	/// A borderless layered window that composes its whole look itself: the background and every
	/// visible child are drawn into one premultiplied bitmap, which UpdateLayeredWindow shows with
	/// OpacityReal as the constant alpha.
	/// </summary>
	public class RenderedLayer : Form
	{
		const int WS_EX_LAYERED = 0x80000;
		const int ULW_ALPHA = 2;
		/// <summary>
		/// A fade takes FadeFrames steps of FadeInterval ms and slides the window FadeSlide pixels.
		/// </summary>
		const int FadeFrames = 8;
		const int FadeInterval = 15;
		const int FadeSlide = 10;

		[StructLayout(LayoutKind.Sequential)]
		struct POINT
		{
			public int X, Y;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct SIZE
		{
			public int cx, cy;
		}

		[DllImport("user32.dll")]
		static extern bool UpdateLayeredWindow(IntPtr hwnd, IntPtr hdcDst, ref POINT pptDst, ref SIZE psize, IntPtr hdcSrc, ref POINT pptSrc, int crKey, ref Bitmap32.BLENDFUNCTION pblend, int dwFlags);

		Bitmap32 _LayerBitmap = null;
		double _OpacityReal = 1;
		bool RenderPending = false;
		Timer FadeTimer = null;

		public RenderedLayer()
		{
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			MouseSeethroughFilter.Register();
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams Params = base.CreateParams;
				if (!DesignerHelper.IsInDesigner)
					Params.ExStyle |= WS_EX_LAYERED;
				return Params;
			}
		}

		/// <summary>
		/// The layer shows without taking the focus from the window the user works in.
		/// </summary>
		protected override bool ShowWithoutActivation
		{
			get { return true; }
		}

		/// <summary>
		/// The bitmap of the last Render.
		/// </summary>
		public Bitmap32 LayerBitmap
		{
			get { return _LayerBitmap; }
		}

		/// <summary>
		/// The window's constant alpha, from 0 to 1.
		/// </summary>
		public double OpacityReal
		{
			get { return _OpacityReal; }
			set
			{
				_OpacityReal = Math.Max(0, Math.Min(1, value));
				Push(false);
			}
		}

		/// <summary>
		/// Pixels the window still sits below its place while it fades in; 0 otherwise.
		/// </summary>
		public int FadeInAmount { get; private set; }

		/// <summary>
		/// True while a fade in or out runs.
		/// </summary>
		public bool FadingInProgess { get; private set; }

		/// <summary>
		/// Composes the background and the visible children, then shows the result.
		/// </summary>
		public void Render()
		{
			if (OffThread(Render))
				return;
			RenderPending = false;
			if (IsDisposed || Width <= 0 || Height <= 0)
				return;
			Bitmap32 layer = new Bitmap32(Width, Height, true);
			if (layer.Bitmap == null)
			{
				layer.Dispose();
				return;
			}
			using (Graphics g = Graphics.FromImage(layer.Bitmap))
			{
				g.Clear(Color.Transparent);
				if (BackColor != Color.Transparent)
					using (SolidBrush b = new SolidBrush(BackColor))
						g.FillRectangle(b, ClientRectangle);
				DrawChildren(g, this);
			}
			if (_LayerBitmap != null)
				_LayerBitmap.Dispose();
			_LayerBitmap = layer;
			Push(true);
		}

		static void DrawChildren(Graphics g, Control parent)
		{
			// The last control of the collection is at the bottom of the z-order, so it is drawn
			// first.
			for (int i = parent.Controls.Count - 1; i >= 0; i--)
			{
				Control c = parent.Controls[i];
				if (!IsSetVisible(c))
					continue;
				GraphicsState state = g.Save();
				g.TranslateTransform(c.Left, c.Top);
				if (c is SkinControl)
				{
					SkinControl sc = (SkinControl)c;
					sc.UpdateRootOpacity();
					using (Region clip = new Region(sc.ClientRectangle))
						sc.Render(g, clip);
					if (sc.ClipChildren)
						g.IntersectClip(sc.ClientRectangle);
				}
				else if (c is Label)
					SkinControl.DrawLabel(g, (Label)c);
				else if (c is PictureBox)
					SkinControl.DrawPictureBox(g, (PictureBox)c);
				else if (c.BackColor != Color.Transparent)
					using (SolidBrush b = new SolidBrush(c.BackColor))
						g.FillRectangle(b, c.ClientRectangle);
				DrawChildren(g, c);
				g.Restore(state);
			}
		}

		static readonly PropertyInfo piVisibleInternal = typeof(Control).GetProperty("VisibleInternal", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly MethodInfo miGetState = typeof(Control).GetMethod("GetState", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(int) }, null);

		/// <summary>
		/// Whether the control itself is set visible. Visible is false for every child of a window
		/// not shown yet, and a layer renders before it is shown.
		/// </summary>
		internal static bool IsSetVisible(Control c)
		{
			if (piVisibleInternal != null)
				return (bool)piVisibleInternal.GetValue(c, null);
			if (miGetState != null)
				return (bool)miGetState.Invoke(c, new object[] { 2 });
			return c.Visible;
		}

		/// <summary>
		/// Hands the window its place and alpha, and the new bitmap when NewBitmap is set.
		/// </summary>
		void Push(bool NewBitmap)
		{
			if (!IsHandleCreated || IsDisposed)
				return;
			POINT dst = new POINT() { X = Left, Y = Top };
			POINT src = new POINT();
			SIZE size = new SIZE() { cx = Width, cy = Height };
			Bitmap32.BLENDFUNCTION blend = new Bitmap32.BLENDFUNCTION(Bitmap32.AC_SRC_OVER, 0, (byte)Math.Round(_OpacityReal * 255), Bitmap32.AC_SRC_ALPHA);
			IntPtr screen = Bitmap32.GetDC(IntPtr.Zero);
			if (NewBitmap && _LayerBitmap != null)
			{
				size = new SIZE() { cx = _LayerBitmap.Width, cy = _LayerBitmap.Height };
				UpdateLayeredWindow(Handle, screen, ref dst, ref size, _LayerBitmap.GetHdc(), ref src, 0, ref blend, ULW_ALPHA);
				_LayerBitmap.ReleaseHdc();
			}
			else
				UpdateLayeredWindow(Handle, screen, ref dst, ref size, IntPtr.Zero, ref src, 0, ref blend, ULW_ALPHA);
			Bitmap32.ReleaseDC(IntPtr.Zero, screen);
		}

		/// <summary>
		/// Renders soon; several calls before then give one render.
		/// </summary>
		public void Invalidate2()
		{
			if (RenderPending)
				return;
			RenderPending = true;
			if (IsHandleCreated && !IsDisposed)
				BeginInvoke(new MethodInvoker(() => { if (RenderPending) Render(); }));
		}

		public void Invalidate2(Control Changed)
		{
			Invalidate2();
		}

		protected override void OnHandleCreated(EventArgs e)
		{
			base.OnHandleCreated(e);
			if (!RenderPending)
				return;
			RenderPending = false;
			Invalidate2();
		}

		/// <summary>
		/// Moves the window to Location without rendering.
		/// </summary>
		public void UpdatePositionOnly()
		{
			if (OffThread(UpdatePositionOnly))
				return;
			Push(false);
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// The window shows its composed bitmap; only the designer paints the form.
			if (DesignerHelper.IsInDesigner)
				base.OnPaintBackground(e);
		}

		/// <summary>
		/// Lays the children out again after their sizes changed, and renders.
		/// </summary>
		public void RepanelForms()
		{
			Relayout(this);
			Render();
		}

		static void Relayout(Control c)
		{
			foreach (Control child in c.Controls)
				Relayout(child);
			c.PerformLayout();
		}

		public void CenterOnScreen()
		{
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			Location = new Point(area.Left + (area.Width - Width) / 2, area.Top + (area.Height - Height) / 2);
		}

		public void FadeIn()
		{
			FadeIn(null);
		}

		/// <summary>
		/// Shows the window without activating it and fades it in while it slides up into place.
		/// </summary>
		public void FadeIn(Action Done)
		{
			if (OffThread(() => FadeIn(Done)))
				return;
			FadeInAmount = FadeSlide;
			Top += FadeSlide;
			OpacityReal = 0;
			Show();
			Render();
			Animate(t =>
			{
				int amount = (int)Math.Round(FadeSlide * (1 - t) * (1 - t));
				Top -= FadeInAmount - amount;
				FadeInAmount = amount;
				OpacityReal = t;
			}, Done);
		}

		public void FadeOutAndClose()
		{
			FadeOutAndClose(null);
		}

		/// <summary>
		/// Fades out while sliding back down, then closes.
		/// </summary>
		public void FadeOutAndClose(Action Done)
		{
			Fade(Keys.Down, 0, () =>
			{
				Close();
				if (Done != null)
					Done();
			});
		}

		public void FadeOutAndClose_NoMove()
		{
			Fade(Keys.None, 0, () => Close());
		}

		/// <summary>
		/// Fades to Target (0 to 1) while sliding toward Direction (Up, Down, Left, Right; any
		/// other key does not move), then calls Done.
		/// </summary>
		public void Fade(Keys Direction, double Target, MethodInvoker Done)
		{
			if (OffThread(() => Fade(Direction, Target, Done)))
				return;
			double from = OpacityReal;
			int moved = 0;
			Animate(t =>
			{
				int offset = (int)Math.Round(FadeSlide * t);
				int delta = offset - moved;
				moved = offset;
				if (Direction == Keys.Up)
					Top -= delta;
				else if (Direction == Keys.Down)
					Top += delta;
				else if (Direction == Keys.Left)
					Left -= delta;
				else if (Direction == Keys.Right)
					Left += delta;
				OpacityReal = from + (Target - from) * t;
			}, Done == null ? null : new Action(Done));
		}

		/// <summary>
		/// Called from another thread (a ThreadBasedTimer's tick), the call is handed to the
		/// window's thread and true is returned.
		/// </summary>
		bool OffThread(MethodInvoker Call)
		{
			if (!IsHandleCreated || !InvokeRequired)
				return false;
			BeginInvoke(Call);
			return true;
		}

		void Animate(Action<double> Step, Action Done)
		{
			StopFade();
			FadingInProgess = true;
			int frame = 0;
			Timer timer = new Timer();
			FadeTimer = timer;
			timer.Interval = FadeInterval;
			timer.Tick += delegate
			{
				if (IsDisposed || timer != FadeTimer)
				{
					timer.Stop();
					return;
				}
				frame++;
				Step((double)frame / FadeFrames);
				if (frame < FadeFrames)
					return;
				StopFade();
				if (Done != null)
					Done();
			};
			timer.Start();
		}

		void StopFade()
		{
			if (FadeTimer != null)
			{
				FadeTimer.Stop();
				FadeTimer.Dispose();
			}
			FadeTimer = null;
			FadingInProgess = false;
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			StopFade();
			base.OnFormClosed(e);
		}
	}
}
