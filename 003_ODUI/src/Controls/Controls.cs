using System.Windows.Forms;

namespace ODUI.Controls
{
	/// <summary>
	/// The settings editor's check box.
	/// </summary>
	public class CheckBox2 : CheckBox
	{
	}

	/// <summary>
	/// The settings editor's button.
	/// </summary>
	public class Button2 : Button
	{
	}

	/// <summary>
	/// The settings editor's panel.
	/// </summary>
	public class CustomPanel : Panel
	{
	}

	public static class SeeThroughPanel
	{
		/// <summary>
		/// Repaints the control with its children, so transparent labels on it redraw.
		/// </summary>
		public static void Invalidate2(Control Control)
		{
			if (Control == null)
				return;
			Control.Invalidate(true);
			Control.Update();
		}
	}
}
