using System.Drawing;
using System.Windows.Forms;

namespace ObjectDockTray.Controls
{
	/// <summary>
	/// Base of the tray's tiles. A tile has no background of its own, so the tray's skin shows
	/// through it.
	/// </summary>
	public class Item : UserControl
	{
		public Item()
		{
			BackColor = Color.Transparent;
		}
	}
}
