using System;

namespace ODUI
{
	/// <summary>
	/// Settings wrapper for one dock, identified by the host's DockID handle.
	/// </summary>
	public class Dock
	{
		protected IntPtr _DockID;

		public Dock(IntPtr DockID)
		{
			_DockID = DockID;
		}

		public IntPtr DockID
		{
			get { return _DockID; }
		}
	}

	/// <summary>
	/// One tab of a cabinet.
	/// </summary>
	public class Tab
	{
		public Tab(IntPtr DockID, IntPtr TabID)
		{
			this.DockID = DockID;
			this.TabID = TabID;
		}

		public IntPtr DockID { get; private set; }
		public IntPtr TabID { get; private set; }
	}

	/// <summary>
	/// A dock background, by the name the settings give it.
	/// </summary>
	public class Background
	{
		public Background(string Name)
		{
			this.Name = Name;
		}

		public string Name { get; private set; }

		/// <summary>
		/// Whether the host blurs what is behind this background unless told otherwise.
		/// </summary>
		public bool UseBlurByDefault
		{
			get { return UIComm.Communicate("GetUseBlurByDefault", IntPtr.Zero, IntPtr.Zero, 0, Name, "bool") != IntPtr.Zero; }
		}
	}

	/// <summary>
	/// The host's codes for the icon effects.
	/// </summary>
	public enum EffectsUI
	{
		ShellZoom = 1,
		Rock = 2,
		Swing = 3,
		Glow = 4,
		Bubble = 5,
		GrowEffect = 6
	}

	/// <summary>
	/// The host's codes for how a cabinet is reached.
	/// </summary>
	public enum CabAccessModesUI
	{
		Background = 0,
		AlwaysOnTop = 1,
		Taskbar = 2,
		Tray = 3
	}

	public static class Animation
	{
		/// <summary>
		/// The host's codes for the effect an icon shows when its program wants attention.
		/// </summary>
		public enum AttentionEffect
		{
			ANI_GLOW = 0,
			ANI_ROCK = 1,
			ANI_SIDETOSIDE = 2,
			ANI_SGNG = 3,
			ANI_SGNG_CENTERED = 4,
			ANI_HOP = 5,
			ANI_SPIN = 6
		}
	}
}
