using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Jalmetro.Common.Helpers;

namespace Jalmetro.Common.RenderPanels
{
	/// <summary>
	/// Layout controls that let the mouse through to the skinned control beneath them: outside the
	/// designer they answer the hit test with HTTRANSPARENT. The panels have no background of their
	/// own unless one is set.
	/// </summary>
	static class MouseSeethrough
	{
		const int HTTRANSPARENT = -1;

		/// <summary>
		/// True when the message was answered here and must not reach the control.
		/// </summary>
		public static bool Handle(ref Message m)
		{
			if (DesignerHelper.IsInDesigner || m.Msg != Win32.Messages.WM_NCHITTEST)
				return false;
			m.Result = (System.IntPtr)HTTRANSPARENT;
			return true;
		}

		static readonly FieldInfo fiDistRight = typeof(Control).GetField("dist_right", BindingFlags.Instance | BindingFlags.NonPublic);
		static readonly FieldInfo fiDistBottom = typeof(Control).GetField("dist_bottom", BindingFlags.Instance | BindingFlags.NonPublic);

		/// <summary>
		/// Mono leaves hidden children out when it lays out anchors (Windows does not), so a hidden
		/// child anchored to the right or bottom keeps its old place while the parent resizes,
		/// and later shows there. This puts such children where their anchor says, from the
		/// distances Mono keeps for them.
		/// </summary>
		public static void AnchorHidden(Control Parent)
		{
			if (fiDistRight == null || fiDistBottom == null)
				return;
			Rectangle space = Parent.DisplayRectangle;
			foreach (Control c in Parent.Controls)
			{
				if (RenderedLayer.IsSetVisible(c) || c.Dock != DockStyle.None)
					continue;
				Point place = c.Location;
				if ((c.Anchor & (AnchorStyles.Left | AnchorStyles.Right)) == AnchorStyles.Right)
					place.X = space.Right - (int)fiDistRight.GetValue(c) - c.Width;
				if ((c.Anchor & (AnchorStyles.Top | AnchorStyles.Bottom)) == AnchorStyles.Bottom)
					place.Y = space.Bottom - (int)fiDistBottom.GetValue(c) - c.Height;
				if (place != c.Location)
					c.Location = place;
			}
		}
	}

	/// <summary>
	/// Does what Windows' hit test does where the platform never asks it (Mono's X11 driver sends
	/// client-area mouse messages straight to the topmost child): a mouse message that reaches a
	/// control whose WndProc answers WM_NCHITTEST with HTTRANSPARENT goes instead to the control
	/// beneath it that doesn't, in that control's coordinates. MouseEnter and MouseLeave follow
	/// the control that receives the messages. RenderedLayer registers it once.
	/// </summary>
	class MouseSeethroughFilter : IMessageFilter
	{
		const int HTTRANSPARENT = -1;
		const int WM_MOUSEMOVE = 0x200, WM_LBUTTONUP = 0x202, WM_LBUTTONDBLCLK = 0x203, WM_RBUTTONUP = 0x205, WM_RBUTTONDBLCLK = 0x206, WM_MBUTTONUP = 0x208, WM_MBUTTONDBLCLK = 0x209;
		const int WM_MOUSEHOVER = 0x2A1, WM_MOUSELEAVE = 0x2A3;
		/// <summary>
		/// Mono's own message for the mouse entering a control (it raises MouseEnter).
		/// </summary>
		const int WM_MOUSE_ENTER = 0x401;

		static readonly MethodInfo miWndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(Message).MakeByRefType() }, null);
		static MouseSeethroughFilter Registered = null;

		/// <summary>
		/// The control that messages were last sent on to, until the mouse leaves it.
		/// </summary>
		Control Entered = null;

		/// <summary>
		/// The control the last press on a see-through control was sent on to (it takes the
		/// capture), and while that button is down, the control pressed on: Mono hands the captured
		/// control the messages that X still reports relative to the control pressed on.
		/// </summary>
		Control PressedOn = null, PressTarget = null;

		public static void Register()
		{
			if (Registered != null)
				return;
			Registered = new MouseSeethroughFilter();
			Application.AddMessageFilter(Registered);
		}

		public bool PreFilterMessage(ref Message m)
		{
			bool crossing = m.Msg == WM_MOUSE_ENTER || m.Msg == WM_MOUSELEAVE || m.Msg == WM_MOUSEHOVER;
			if (!crossing && (m.Msg < WM_MOUSEMOVE || m.Msg > WM_MBUTTONDBLCLK))
				return false;
			Control c = Control.FromHandle(m.HWnd);
			if (c == null || c.IsDisposed)
				return false;
			long lParam = (long)m.LParam;
			Point point = new Point((short)lParam, (short)(lParam >> 16));
			bool released = m.Msg == WM_LBUTTONUP || m.Msg == WM_RBUTTONUP || m.Msg == WM_MBUTTONUP;
			if (!crossing && c == PressTarget && PressedOn != null && c.Capture && !PressedOn.IsDisposed)
			{
				Send(c, m.Msg, m.WParam, ToLParam(c.PointToClient(PressedOn.PointToScreen(point))));
				if (released)
					PressedOn = null;
				return true;
			}
			Point screen = crossing ? Cursor.Position : c.PointToScreen(point);
			if (!IsSeethrough(c, screen))
			{
				// The platform reports the mouse on this control itself: it takes over tracking
				// the control entered here, or the mouse has left that control.
				if (crossing ? c == Entered : c != Entered)
				{
					if (!crossing)
						Leave();
					Entered = null;
				}
				return false;
			}
			if (crossing)
			{
				if (m.Msg == WM_MOUSELEAVE && Entered != null && !Entered.RectangleToScreen(Entered.ClientRectangle).Contains(Cursor.Position))
					Leave();
				return true;
			}
			Control target = TargetAt(c.TopLevelControl ?? c, screen);
			if (target != Entered)
			{
				Leave();
				if (target != null)
					Send(target, WM_MOUSE_ENTER, IntPtr.Zero, IntPtr.Zero);
				Entered = target;
			}
			if (target == null)
				return true;
			int msg = m.Msg;
			if (msg != WM_MOUSEMOVE && !released)
			{
				// Mono takes a second press at the same place in another control for a double
				// click; Windows makes one only of two presses on the same window.
				if (target != PressTarget && (msg == WM_LBUTTONDBLCLK || msg == WM_RBUTTONDBLCLK || msg == WM_MBUTTONDBLCLK))
					msg -= 2;
				PressedOn = c;
				PressTarget = target;
			}
			Send(target, msg, m.WParam, ToLParam(target.PointToClient(screen)));
			return true;
		}

		static IntPtr ToLParam(Point p)
		{
			return (IntPtr)((p.Y << 16) | (p.X & 0xFFFF));
		}

		void Leave()
		{
			if (Entered != null && !Entered.IsDisposed)
				Send(Entered, WM_MOUSELEAVE, IntPtr.Zero, IntPtr.Zero);
			Entered = null;
		}

		/// <summary>
		/// The topmost visible control at the screen point, from Parent down, that does not let the
		/// mouse through; null when all of them do.
		/// </summary>
		static Control TargetAt(Control Parent, Point Screen)
		{
			foreach (Control child in Parent.Controls)
			{
				if (!child.Visible || !child.IsHandleCreated || !Parent.RectangleToScreen(child.Bounds).Contains(Screen))
					continue;
				Control target = TargetAt(child, Screen);
				if (target != null)
					return target;
			}
			return IsSeethrough(Parent, Screen) ? null : Parent;
		}

		/// <summary>
		/// Asks the control's own WndProc for its hit test at the screen point.
		/// </summary>
		static bool IsSeethrough(Control c, Point Screen)
		{
			return Send(c, Win32.Messages.WM_NCHITTEST, IntPtr.Zero, ToLParam(Screen)) == (IntPtr)HTTRANSPARENT;
		}

		static IntPtr Send(Control c, int Msg, IntPtr WParam, IntPtr LParam)
		{
			object[] args = { Message.Create(c.Handle, Msg, WParam, LParam) };
			miWndProc.Invoke(c, args);
			return ((Message)args[0]).Result;
		}
	}

	public class Panel_MouseSeethrough : Panel
	{
		public Panel_MouseSeethrough()
		{
			BackColor = Color.Transparent;
		}

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			MouseSeethrough.AnchorHidden(this);
		}

		protected override void WndProc(ref Message m)
		{
			if (!MouseSeethrough.Handle(ref m))
				base.WndProc(ref m);
		}
	}

	public class FlowLayoutPanel_MouseSeethrough : FlowLayoutPanel
	{
		public FlowLayoutPanel_MouseSeethrough()
		{
			BackColor = Color.Transparent;
		}

		protected override void WndProc(ref Message m)
		{
			if (!MouseSeethrough.Handle(ref m))
				base.WndProc(ref m);
		}
	}

	public class TableLayoutPanel_MouseSeethrough : TableLayoutPanel
	{
		public TableLayoutPanel_MouseSeethrough()
		{
			BackColor = Color.Transparent;
		}

		protected override void WndProc(ref Message m)
		{
			if (!MouseSeethrough.Handle(ref m))
				base.WndProc(ref m);
		}
	}

	public class Label_MouseSeethrough : Label
	{
		protected override void WndProc(ref Message m)
		{
			if (!MouseSeethrough.Handle(ref m))
				base.WndProc(ref m);
		}
	}
}
