using System.Windows.Forms;

namespace ODUI.Panels
{
	/// <summary>
	/// Base of the settings editor's panes.
	/// </summary>
	public class BasePane : UserControl
	{
	}
}
