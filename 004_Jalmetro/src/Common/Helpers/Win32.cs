using System;

namespace Jalmetro.Common.Helpers
{
	public static class Win32
	{
		public static class Messages
		{
			public const int WM_NCHITTEST = 0x0084;
		}

		/// <summary>
		/// True on Windows Vista (NT 6.0) and later; false on any other system.
		/// </summary>
		public static bool IsVista()
		{
			return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
		}
	}
}
