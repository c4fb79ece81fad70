using System.Drawing;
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
	}

	public class Panel_MouseSeethrough : Panel
	{
		public Panel_MouseSeethrough()
		{
			BackColor = Color.Transparent;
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
