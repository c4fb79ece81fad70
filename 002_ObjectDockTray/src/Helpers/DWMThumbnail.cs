using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalmetro.Common.Helpers;
using Jalmetro.Common.RenderPanels.Skinning;
using Rectangle = System.Drawing.Rectangle;

namespace ObjectDockTray.Helpers
{
	/// <summary>
	/// Hosts a Desktop Window Manager thumbnail of another window, placed inside this control's
	/// bounds but drawn by DWM onto the top-level form that owns it.
	/// </summary>
	[Designer(typeof (MyControlDesigner))]
	public class DWMThumbnail : PictureBox
	{
		#region Delegates and Events

		public event EventHandler ThumbnailBoundsChanged;

		#endregion

		#region Declarations

		/// <summary>
		/// Sequential layout so the struct matches what DwmUpdateThumbnailProperties reads; dwFlags
		/// picks which of the following fields DWM applies.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		internal struct DWM_THUMBNAIL_PROPERTIES
		{
			public int dwFlags;
			public Win32.RECT rcDestination;
			public Win32.RECT rcSource;
			public byte opacity;
			public bool fVisible;
			public bool fSourceClientAreaOnly;
		}

		#endregion

		#region Constants

		private static readonly int DWM_TNP_VISIBLE = 0x8;
		private static readonly int DWM_TNP_OPACITY = 0x4;
		private static readonly int DWM_TNP_RECTDESTINATION = 0x1;
		private static readonly int DWM_TNP_SOURCECLIENTAREAONLY = 0x10;
		private const int DWMWA_EXCLUDED_FROM_PEEK = 12;
		private const int GW_OWNER = 4;
		private const int LIVE_PREVIEW_FLAGS = 3;

		#endregion

		#region Imports

		[DllImportAttribute("dwmapi.dll")]
		private static extern int DwmUpdateThumbnailProperties(IntPtr hThumb,
		                                                       ref DWM_THUMBNAIL_PROPERTIES props);

		#endregion

		#region Private Vars

		/// <summary>
		/// hwnd is the source window being shown; thumb is the DWM registration handle, zero while
		/// nothing is registered.
		/// </summary>
		private IntPtr hwnd = IntPtr.Zero, thumb = IntPtr.Zero;

		/// <summary>
		/// Letterboxed picture area relative to this control, exposed through ThumbnailBounds.
		/// </summary>
		private Rectangle _thumbRectInControl = new Rectangle();

		/// <summary>
		/// Last destination rectangle sent to DWM, in parent form client coordinates, used to skip
		/// repeated updates.
		/// </summary>
		private Rectangle thumbRect;

		private bool thumbVisible;
		private bool updatesHookedUp;
		private readonly List<Control> hookedAncestors = new List<Control>();
		public static IntPtr hwndLocalPeekParent = IntPtr.Zero;

		#endregion

		public DWMThumbnail()
		{
			Move += DWMThumbnail_SizeMove;
			SizeChanged += DWMThumbnail_SizeMove;
			VisibleChanged += DWMThumbnail_VisibleChanged;
			ParentChanged += DWMThumbnail_ParentChanged;
		}

		/// <summary>
		/// This control or one of its ancestors moved to another parent or to none: the ancestors
		/// hooked up for updates are let go, and the next update hooks up the chain as it is now.
		/// </summary>
		private void DWMThumbnail_ParentChanged(object sender, EventArgs e)
		{
			foreach (Control ancestor in hookedAncestors)
			{
				ancestor.Move -= DWMThumbnail_SizeMove;
				ancestor.SizeChanged -= DWMThumbnail_SizeMove;
				ancestor.VisibleChanged -= DWMThumbnail_VisibleChanged;
				ancestor.ParentChanged -= DWMThumbnail_ParentChanged;
			}
			hookedAncestors.Clear();
			updatesHookedUp = false;
		}

		private void DWMThumbnail_VisibleChanged(object sender, EventArgs e)
		{
			UpdateThumbnail();
		}

		private void DWMThumbnail_SizeMove(object sender, EventArgs e)
		{
			UpdateThumbnail();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			UpdateThumbnail();

			base.OnPaint(e);
		}

		protected override void OnHandleDestroyed(EventArgs e)
		{
			// The registration is tied to the form's handle, so it is dropped here and a later
			// SetWindow has to register it again.
			DWMAbstractionLayer.UnregisterThumbnail(thumb);
			thumb = IntPtr.Zero;

			base.OnHandleDestroyed(e);
		}

		public Form ParentForm
		{
			get
			{
				var parent = (Control) this;
				while (parent.Parent != null)
					parent = parent.Parent;

				if (!(parent is Form))
					return null;
				return (Form) parent;
			}
		}

		public Rectangle ThumbnailBounds
		{
			get { return _thumbRectInControl; }
		}

		/// <summary>
		/// Registers the specified window.
		/// </summary>
		/// <param name="hwnd">The handle to the window to show.</param>
		public void SetWindow(IntPtr hwnd)
		{
			// DWM draws into a top-level window, so nothing can be registered until the control
			// sits inside a Form.
			Form parent = ParentForm;
			if (parent == null)
				return;

			if (hwnd == this.hwnd && thumb != IntPtr.Zero)
				return;

			this.hwnd = hwnd;
			// Any earlier registration is released before a new one replaces it, so only one
			// thumbnail per control stays alive. The new one has no place yet, so the update below
			// sends it one.
			DWMAbstractionLayer.UnregisterThumbnail(thumb);
			thumb = IntPtr.Zero;
			thumbRect = Rectangle.Empty;
			int err = DWMAbstractionLayer.RegisterThumbnail(parent.Handle, hwnd, out thumb);
			if (DWMAbstractionLayer.DWMAvailable)
			{
				var props = new DWM_THUMBNAIL_PROPERTIES();
				// Only the source's client area is shown, leaving out its frame and title bar.
				props.fSourceClientAreaOnly = true;
				props.dwFlags = DWM_TNP_SOURCECLIENTAREAONLY;
				props.fVisible = Visible;
				DwmUpdateThumbnailProperties(thumb, ref props);
				thumbVisible = Visible;
			}
			UpdateThumbnail();
		}

		protected override void WndProc(ref Message m)
		{
			// A repaint (0x85, 0x8) moves the thumbnail again; for WM_NCHITTEST the control returns
			// -1 outside the designer so mouse input passes to the window beneath.
			if (m.Msg == 0x85)
				UpdateThumbnail();
			else if (m.Msg == 0x8)
				UpdateThumbnail();
			else if (m.Msg == Jalmetro.Common.Helpers.Win32.Messages.WM_NCHITTEST)
				if (!DesignerHelper.IsInDesigner)
				{
					m.Result = (IntPtr) (-1);
					return;
				}

			base.WndProc(ref m);
		}

		/// <summary>
		/// Updates the position, size and visibility of the thumbnail within the window holding the thumbnail control.
		/// </summary>
		public void UpdateThumbnail()
		{
			// Returns early with no form or no registration, since there is nothing to place.
			Form parent = ParentForm;
			if (parent == null)
				return;

			if (thumb == IntPtr.Zero)
				return;

			Win32.SIZE size = new Win32.SIZE();
			DWMAbstractionLayer.QueryThumbnailSourceSize(thumb, out size);
			Rectangle sourceSize = new Rectangle(0, 0, size.x, size.y);

			// The usable area is the control minus padding and one pixel of width, clamped to at
			// least 1x1 so the aspect division never divides by zero.
			int pictureWidth = Width - Padding.Horizontal - 1;
			int pictureHeight = Height - Padding.Vertical;
			if (pictureWidth < 1)
				pictureWidth = 1;
			if (pictureHeight < 1)
				pictureHeight = 1;
			// Fit the source into the area keeping its shape: a 1600x900 source in a 200x150 area
			// gives aspect 1.78 > 1.33, so 200x113, centred 19 pixels down.
			double pictureAspect = ((double) sourceSize.Width)/sourceSize.Height;
			double controlAspect = ((double) pictureWidth)/pictureHeight;
			if (pictureAspect >= controlAspect)
				sourceSize.Size = new Size(pictureWidth, (int) Math.Round(pictureWidth/pictureAspect));
			else // letterbox
				sourceSize.Size
					= new Size((int) Math.Floor(pictureHeight*pictureAspect),
					           pictureHeight);
			if (sourceSize.Width < pictureWidth)
				sourceSize.X += (int) Math.Round((pictureWidth - sourceSize.Width)/2d);
			if (sourceSize.Height < pictureHeight)
				sourceSize.Y += (int) Math.Round((pictureHeight - sourceSize.Height)/2d);
			sourceSize.X = sourceSize.X + Padding.Left;
			sourceSize.Y = sourceSize.Y + Padding.Top;

			if (_thumbRectInControl != sourceSize)
			{
				_thumbRectInControl = sourceSize;

				if (ThumbnailBoundsChanged != null)
					ThumbnailBoundsChanged(this, new EventArgs());
			}

			// DWM needs coordinates in the parent form's client space, so the control-local
			// rectangle is shifted by this control's offset inside the form.
			sourceSize.Offset(parent.PointToClient(PointToScreen(new Point(0, 0))));

			// Skip the native call when neither position nor visibility changed, because this runs
			// on every paint, move and resize.
			if (thumbRect == sourceSize && thumbVisible == Visible)
				return;

			// Hooked up once, on the first real update, so moving, resizing or hiding any ancestor
			// also moves the thumbnail, until the chain changes.
			if (!updatesHookedUp)
			{
				updatesHookedUp = true;
				Control searchParent = this;
				while (searchParent.Parent != null)
				{
					searchParent = searchParent.Parent;
					searchParent.Move += DWMThumbnail_SizeMove;
					searchParent.SizeChanged += DWMThumbnail_SizeMove;
					searchParent.VisibleChanged += DWMThumbnail_VisibleChanged;
					searchParent.ParentChanged += DWMThumbnail_ParentChanged;
					hookedAncestors.Add(searchParent);
				}
			}

			thumbRect = sourceSize;
			if (DWMAbstractionLayer.DWMAvailable)
			{
				var props = new DWM_THUMBNAIL_PROPERTIES();
				props.dwFlags = DWM_TNP_VISIBLE | DWM_TNP_RECTDESTINATION | DWM_TNP_OPACITY;
				props.fVisible = Visible;
				props.opacity = 255;
				props.rcDestination.Left = thumbRect.Left;
				props.rcDestination.Right = thumbRect.Right;
				props.rcDestination.Top = thumbRect.Top;
				props.rcDestination.Bottom = thumbRect.Bottom;
				DwmUpdateThumbnailProperties(thumb, ref props);
			}
			else
			{
				// Without DWM the thumbnail is shown as a still image scaled by the PictureBox.
				SizeMode = PictureBoxSizeMode.Zoom;
				Image = DWMAbstractionLayer.QueryThumbnailImage(thumb);
			}
			thumbVisible = Visible;
		}

		public static void DwmpActivateLivePreview(IntPtr hwnd, IntPtr hwndLocal, bool Enable)
		{
			if (hwnd != IntPtr.Zero)
				System.Diagnostics.Debug.WriteLine("LivePreview: " + hwnd.ToString("X8"));
			// Walk the owner chain up to the top-most owner window, which is passed to live
			// preview as the window to keep shown.
			IntPtr dwmtop = hwndLocal;
			while (Win32.GetWindow(dwmtop, GW_OWNER) != IntPtr.Zero)
			{
				dwmtop = Win32.GetWindow(dwmtop, GW_OWNER);
			}
			System.Diagnostics.Debug.Write("DWMTop " + dwmtop.ToString("X8"));
			if (Enable)
			{
				// When a peek parent is set, this window is raised first and the peek parent is
				// kept in place of the owner-chain top.
				if (hwndLocalPeekParent != IntPtr.Zero)
				{
					Win32.SetWindowPos(hwndLocal, Win32.HWND_TOP, 0, 0, 0, 0, Win32.SWP_NOACTIVATE | Win32.SWP_NOSIZE | Win32.SWP_NOMOVE);
					dwmtop = hwndLocalPeekParent;
				}
				DWMAbstractionLayer.ActivateLivePreview(1, hwnd, dwmtop, LIVE_PREVIEW_FLAGS);
			}
			else
			{
				DWMAbstractionLayer.ActivateLivePreview(0, IntPtr.Zero, IntPtr.Zero, LIVE_PREVIEW_FLAGS);
			}
		}

		/// <summary>
		/// Activate the Aero Peek (previously Live Preview) mode on the OS 
		/// </summary>
		/// <param name="Enable">True to enable Aero Peek on OS, false to disable</param>
		public void ActivateAeroPeek(bool Enable)
		{
			// Enabling needs a source window; disabling is allowed without one.
			if (Enable && hwnd == IntPtr.Zero)
				return;
			if (ParentForm == null)
				return;
			DwmpActivateLivePreview(hwnd, ParentForm.Handle, Enable);
		}

		public static void ExcludeWindowFromAeroPeek(IntPtr hwnd, bool Exclude)
		{
			// The peek exclusion attribute is only set on Windows 7 or later.
			if (!Win32.IsWin7())
				return;
			int val = Exclude ? 1 : 0;
			DWM.DwmSetWindowAttribute(hwnd, DWMWA_EXCLUDED_FROM_PEEK, ref val, Marshal.SizeOf(val));
		}
	}
}
