using System;
using System.Drawing;
using System.Windows.Forms;
using ODUI.Panels;

namespace ODUI
{
	internal static class Program
	{
		/// <summary>
		/// The settings editor: a window holding the settings pane.
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.EnableVisualStyles();
			Application.SetCompatibleTextRenderingDefault(false);
			Form window = new Form();
			window.Text = "ObjectDock Settings";
			window.ClientSize = new Size(606, 391);
			window.Controls.Add(new PaneSettings() { Dock = DockStyle.Fill });
			Application.Run(window);
		}

		/// <summary>
		/// Whether the dock is licensed as the Pro version.
		/// </summary>
		public static bool IsProVersion
		{
			get { return UIComm.Communicate("IsProVersion", IntPtr.Zero, IntPtr.Zero, 0, "", "bool") != IntPtr.Zero; }
		}

		/// <summary>
		/// Without the Pro version, shows the user the message and returns true, so the caller
		/// undoes the change; with it, returns false.
		/// </summary>
		public static bool Upsell(string Message)
		{
			if (IsProVersion)
				return false;
			MessageBox.Show(Message, "ObjectDock", MessageBoxButtons.OK, MessageBoxIcon.Information);
			return true;
		}
	}
}
