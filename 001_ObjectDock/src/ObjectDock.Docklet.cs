/*
 * Declares docklet, bitmap and dock types plus the dock's edge enumeration.
 */
using System;

namespace ObjectDock
{
	public class Docklet
	{
	}

	public class DockBitmap
	{
		private IntPtr UnManagedHandle;
	}

	public class Dock
	{
		public enum Edge
		{
			/// <summary>
			/// Bottom is first, so it is default(Edge) with value 0.
			/// </summary>
			Bottom,
			Top,
			Left,
			Right,
		}
	}
}
