using System;
using System.IO;

namespace Jalmetro.Common.RenderPanels.Skinning
{
	/// <summary>
	/// Where the skin images live.
	/// </summary>
	public static class Skinning
	{
		/// <summary>
		/// The 'Skins' folder beside the running program. SkinIndex scans its png files.
		/// </summary>
		public static string SkinFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Skins");
	}
}
