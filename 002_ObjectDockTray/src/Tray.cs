/*
 * Shows a rendered flyout tray next to a source rectangle in one of four directions. The tray
 * autosizes to the controls added through TrayItems. Every size change calls UpdateTrayPosition
 * again, which also rebuilds the "bridge" zone between the source and the tray. An optional
 * thread-based timer follows a window and feeds its rectangle back in as the new source. A 10 ms
 * UI timer closes the tray once the mouse has been outside the tray, the source and the bridge for
 * 100 ms. Closing runs in two phases: the first close request is cancelled and becomes a fade-out.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

using ObjectDockTray.Helpers;

using Jalmetro.Common;
using Jalmetro.Common.RenderPanels;


namespace ObjectDockTray
{
    public class Tray : RenderedLayer
    {
        const int WM_ACTIVATEAPP = 0x001C;

        private Jalmetro.Common.RenderPanels.SkinControl TrayBackground;
        private Jalmetro.Common.RenderPanels.FlowLayoutPanel_MouseSeethrough TrayContents;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// This constructor only builds the child controls. It sets up no positioning, window
        /// following or mouse tracking.
        /// </summary>
        public Tray()
        {
            InitializeComponent();
        }

        public enum FlyoutDirection
        {
            Up,
            Down,
            Right,
            Left
        }

        /// <summary>
        /// Gap in pixels between the source edge and the tray, applied along the flyout direction.
        /// </summary>
        const int MarginFromSource = 5;

        Rectangle BoundsOfSource;
        FlyoutDirection Direction;

        /// <summary>
        /// The rectangle spanning the source and the tray along the flyout axis, so moving the
        /// mouse between them does not count as leaving.
        /// </summary>
        Rectangle BoundsOfMouseBridgeZone = new Rectangle();

        /// <summary>
        /// False until the first close request. OnClosing uses it to cancel that request and start
        /// the fade-out instead.
        /// </summary>
        bool CloseAllowed = false;

        IntPtr WindowToFollow;

        public Tray(Rectangle BoundsOfSource, FlyoutDirection Direction, IntPtr WindowToFollow)
        {
            InitializeComponent();

            this.Direction = Direction;
            this.BoundsOfSource = BoundsOfSource;
            this.WindowToFollow = WindowToFollow;

            // Undocking the contents lets them autosize to their items. The form, which also
            // autosizes, then grows around them.
            TrayContents.Dock = DockStyle.None;

            StartPosition = FormStartPosition.Manual;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            MinimumSize = new Size(1, 1);

            TrayContents.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            TrayContents.AutoSize = true;
            TrayContents.SizeChanged += (s, e) =>
                {
                    Invalidate2();
                };

            AutoSize = true;

            // When the tray grows or shrinks as items are added, it is repositioned around the
            // source center.
            this.SizeChanged += (s, e) => { UpdateTrayPosition();  Invalidate2(); };

            // Following starts before the first positioning. Its first update is marshalled
            // through Invoke, so it runs on the UI thread, no earlier than the first
            // UpdateTrayPosition below.
            SetupWindowFollowing();

            SetupMouseLeaveTracking();
            UpdateTrayPosition();
        }

        public Control.ControlCollection TrayItems
        {
            get { return TrayContents.Controls; }
        }

        DateTime TimeMouseLeftArea;
        Timer MouseAwayTimer;

        private void SetupMouseLeaveTracking()
        {
            // MaxValue means "mouse currently inside". Each tick outside the zone stores the first
            // time it was seen outside.
            TimeMouseLeftArea = DateTime.MaxValue;
            // Because getting focus does not seem to work reliably, we use a
            // timer to determine if the mouse has exited our area. If it has
            // we close ourself after a short timeout.
            // NO, you can't do this with window manipulation because with
            // rendered form the client will ALWAYS contain the mouse - we get
            // no OnLostFocus messages EVAR.
            MouseAwayTimer = new Timer();
            MouseAwayTimer.Interval = 10;
            MouseAwayTimer.Tick += (s, e) =>
            {
                // If fading in or out, ignore any mouse shenanigans
                if (FadingInProgess)
                    return;

                // While the mouse is anywhere in the zone, the zoom-lock atoms are updated and the
                // leave timestamp is reset.
                if (IsMouseInZone())
                {
                    WatchForMouseLeavingSourceZone();
                    TimeMouseLeftArea = DateTime.MaxValue;
                    return;
                }


                if (TimeMouseLeftArea == DateTime.MaxValue)
                    TimeMouseLeftArea = DateTime.Now;

                // For example, if the mouse leaves at t=0, ticks at roughly 10, 20 … 90 ms return
                // here, and the first tick at 100 ms or later closes the tray.
                if ((DateTime.Now - TimeMouseLeftArea).TotalMilliseconds < 100)
                    return;

                // Close goes through OnClosing, so the first call turns into a fade-out.
                if (!IsDisposed)
                    Close();

                MouseAwayTimer.Stop();

            };
            MouseAwayTimer.Start();

            // Stopping on FormClosing keeps the timer from calling Close again once closing has
            // begun, including the cancelled first request.
            FormClosing += (s, e) =>
                {
                    MouseAwayTimer.Stop();
                };
        }

        /// <summary>
        /// Uses the global atoms "OD_LockZoomNow" and "OD_LockZoomActive" as system-wide flags. If
        /// either atom exists, both are removed when the mouse is back over the source, and left
        /// alone otherwise. If neither exists, "OD_LockZoomNow" is added once the mouse is off the
        /// source. This toggles on each crossing of the source bounds.
        /// </summary>
        private void WatchForMouseLeavingSourceZone()
        {
            // We know if we get into this method that the mouse is within
            // the bounds of parent control or our window, but the parent
            // may have moved, so now we check the actual mouse location
            // to see if it's within the original bounds we were passed


            // We're looking for the zoom lock to be dead
            if (Win32.GlobalFindAtom("OD_LockZoomNow") != 0 ||
                Win32.GlobalFindAtom("OD_LockZoomActive") != 0)
            {
                if (BoundsOfSource.Contains(MousePosition))
                {
                    Win32.GlobalKillAtom("OD_LockZoomNow");
                    Win32.GlobalKillAtom("OD_LockZoomActive");
                }
                return;
            }

            if (BoundsOfSource.Contains(MousePosition))
                return;

            Win32.GlobalAddAtom("OD_LockZoomNow");
        }

        /// <summary>
        /// Returns true when the cursor is over the tray window, over the source rectangle, or over
        /// the bridge zone. The bridge zone is skipped while it is still empty.
        /// </summary>
        private bool IsMouseInZone()
        {
            if (Bounds.Contains(MousePosition))
                return true;
            else if (BoundsOfSource.Contains(MousePosition))
                return true;
            else if (!BoundsOfMouseBridgeZone.IsEmpty
                && BoundsOfMouseBridgeZone.Contains(MousePosition))
                return true;

            return false;
        }

        private void SetupWindowFollowing()
        {
            // Without a window handle, the source rectangle stays fixed at the value passed to the
            // constructor.
            if (WindowToFollow == IntPtr.Zero)
                return;

            // Polls the followed window every 10 ms. New bounds and moves are marshalled to the UI
            // thread with Invoke, because the tick runs on another thread.
            var FollowTimer = new ThreadBasedTimer();
            FollowTimer.Interval = 10;
            FollowTimer.Tick += (s, e) =>
                {
                    Win32.RECT FollowWindowRect = new Win32.RECT();

                    Win32.GetWindowRect(WindowToFollow, ref FollowWindowRect);
                    
                    // A rectangle with zero width, such as the all-zero struct left unchanged, is
                    // ignored rather than used to move the tray.
                    if (FollowWindowRect.Left == FollowWindowRect.Right)
                        return;

                    Rectangle NewBoundsOfSource = new Rectangle(FollowWindowRect.Left, FollowWindowRect.Top, FollowWindowRect.Right - FollowWindowRect.Left, FollowWindowRect.Bottom - FollowWindowRect.Top);

                    // Moves are only marshalled when the followed window's bounds actually
                    // changed, which avoids an Invoke every 10 ms.
                    if (NewBoundsOfSource == BoundsOfSource)
                        return;

                    // Invoke exceptions are swallowed, for example when the form is disposed
                    // between the IsDisposed check and the call.
                    try
                    {
                        if (!base.IsDisposed)
                            Invoke(new MethodInvoker(() => { BoundsOfSource = NewBoundsOfSource; UpdateTrayPosition(); }));
                    }
                    catch
                    {
                    }
                };
            FollowTimer.Start();

            // The follow timer is stopped as soon as closing begins, so no further moves are
            // marshalled during the fade-out.
            FormClosing += (s, e) => { FollowTimer.Stop(); };
        }

        /// <summary>
        /// Centers the tray on the source, then places it against the source edge in the flyout
        /// direction and adds the margin. For example, with source (100,500,40,40), direction Up,
        /// tray 200x80 and FadeInAmount 0: center (120,520), X=20, Y=500-80-5=415. The bridge zone
        /// then becomes LTRB(100,415,140,540).
        /// </summary>
        public void UpdateTrayPosition()
        {
            Point SourceCenter = new Point((BoundsOfSource.Left + BoundsOfSource.Right) / 2, (BoundsOfSource.Top + BoundsOfSource.Bottom) / 2);

            Point TrayNewLocation = new Point(SourceCenter.X - Width / 2, SourceCenter.Y - Height / 2);

            if (Direction == FlyoutDirection.Up)
                TrayNewLocation.Y = BoundsOfSource.Top - Height;
            else if (Direction == FlyoutDirection.Down)
                TrayNewLocation.Y = BoundsOfSource.Bottom;
            else if (Direction == FlyoutDirection.Left)
                TrayNewLocation.X = BoundsOfSource.Left - Width;
            else if (Direction == FlyoutDirection.Right)
                TrayNewLocation.X = BoundsOfSource.Right;

            // FadeInAmount shifts Y for every direction, not just for up and down.
            TrayNewLocation.Y += FadeInAmount;

            if (Direction == FlyoutDirection.Up)
                TrayNewLocation.Y -= MarginFromSource;
            else if (Direction == FlyoutDirection.Down)
                TrayNewLocation.Y += MarginFromSource;
            else if (Direction == FlyoutDirection.Left)
                TrayNewLocation.X -= MarginFromSource;
            else if (Direction == FlyoutDirection.Right)
                TrayNewLocation.X += MarginFromSource;

            // If we're not visible yet then make sure we move completely
            // or else our render will end up having a big blue block empty
            if (!Visible)
            {
                // Before the first show, both coordinates are set at once.
                Location = TrayNewLocation;
            }
            else
            {
                // Because we're just adding more flyout tasks, auto-center
                // on vertical

                // Just change horizontal position
                if (Direction == FlyoutDirection.Up || Direction == FlyoutDirection.Down)
                {
                    // After the tray is visible, only the horizontal position is corrected for up
                    // and down trays. Left and right trays are not moved at all once visible.
                    Left = TrayNewLocation.X; // Don't adjust Top
                    UpdatePositionOnly();
                }
            }


            // The bridge zone uses the source's extent on the cross axis and spans from the source
            // to the far edge of the tray on the flyout axis.
            if (Direction == FlyoutDirection.Up || Direction == FlyoutDirection.Down)
            {
                // The zone where the cursor is allowed to stray outside of the window
                BoundsOfMouseBridgeZone = Rectangle.FromLTRB(BoundsOfSource.Left,
                                                             Math.Min(BoundsOfSource.Top, Top),
                                                             BoundsOfSource.Right,
                                                             Math.Max(BoundsOfSource.Bottom, Bottom));
            }
            else
            {
                BoundsOfMouseBridgeZone = Rectangle.FromLTRB(Math.Min(BoundsOfSource.Left, Left),
                                                            BoundsOfSource.Top,
                                                            Math.Max(BoundsOfSource.Right, Right),
                                                            BoundsOfSource.Bottom);
            }

            System.Diagnostics.Debug.Write("Bounds of source: " + BoundsOfSource.ToString() + " " + WindowToFollow.ToString());
            System.Diagnostics.Debug.Write("Moving tray to: " + Bounds.ToString());
        }

        protected override void WndProc(ref Message m)
        {
            
            // WM_ACTIVATEAPP with wParam zero means this application is being deactivated. The
            // tray closes then only when DWM is available and Win32.IsWin7 returns true.
            if(m.Msg == WM_ACTIVATEAPP)
            {
                if(m.WParam == IntPtr.Zero)
                {
                    if (DWMAbstractionLayer.DWMAvailable && Win32.IsWin7())
                        Close();
                }
            }
            
            base.WndProc(ref m);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // The first close request is cancelled and replaced by FadeOutAndClose. Once
            // CloseAllowed is true, later close requests go through.
            if (!CloseAllowed)
            {
                CloseAllowed = true;
                e.Cancel = true;
                FadeOutAndClose();
            }

            base.OnClosing(e);
        }

        /// <summary>
        /// Returning true lets the tray appear without taking focus from the dock or the active
        /// window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.TrayBackground = new Jalmetro.Common.RenderPanels.SkinControl();
            this.TrayContents = new Jalmetro.Common.RenderPanels.FlowLayoutPanel_MouseSeethrough();
            this.SuspendLayout();
            // 
            // TrayBackground
            // 
            this.TrayBackground.AutoSizeToText = Jalmetro.Common.RenderPanels.SkinControl.AutoSizeToTextMode.None;
            this.TrayBackground.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TrayBackground.Location = new System.Drawing.Point(5, 4);
            this.TrayBackground.Margin = new System.Windows.Forms.Padding(0);
            this.TrayBackground.Name = "TrayBackground";
            this.TrayBackground.OmitCenterColor = System.Drawing.Color.Transparent;
            this.TrayBackground.Opacity = 1D;
            this.TrayBackground.OpenSkinFolder = "";
            this.TrayBackground.Size = new System.Drawing.Size(292, 124);
            this.TrayBackground.Skin = "TrayBack";
            this.TrayBackground.SkinMargins = new System.Windows.Forms.Padding(15, 15, 20, 20);
            this.TrayBackground.SkinOutterMargins = new System.Windows.Forms.Padding(5, 4, 9, 10);
            this.TrayBackground.TabIndex = 0;
            this.TrayBackground.TextAlign = System.Drawing.ContentAlignment.TopLeft;
            // 
            // TrayContents
            // 
            this.TrayContents.BackColor = System.Drawing.Color.Gainsboro;
            this.TrayContents.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TrayContents.Location = new System.Drawing.Point(5, 4);
            this.TrayContents.Margin = new System.Windows.Forms.Padding(0);
            this.TrayContents.Name = "TrayContents";
            this.TrayContents.Size = new System.Drawing.Size(292, 124);
            this.TrayContents.TabIndex = 0;
            // 
            // Tray
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(306, 138);
            this.Controls.Add(this.TrayContents);
            this.Controls.Add(this.TrayBackground);
            this.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1, 1);
            this.Name = "Tray";
            this.Padding = new System.Windows.Forms.Padding(5, 4, 9, 10);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
