using System.ComponentModel;
using System.Diagnostics;

namespace Jalmetro.Common.Helpers
{
	public static class DesignerHelper
	{
		static readonly bool InDesignerProcess = Process.GetCurrentProcess().ProcessName.ToLower() == "devenv";

		/// <summary>
		/// True only while a forms designer hosts the code.
		/// </summary>
		public static bool IsInDesigner
		{
			get { return InDesignerProcess || LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
		}
	}
}
