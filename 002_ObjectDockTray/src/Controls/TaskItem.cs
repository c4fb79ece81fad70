/*
 * A tray tile that shows a live DWM thumbnail of one other window, that window's title and a close
 * button. SetWindow binds the tile to a window handle, which the hover, click and close handlers
 * then act on. Hovering starts an Aero Peek of that window after a delay, clicking switches to it,
 * and the close button posts SC_CLOSE to it and removes the tile. The peek state and its timer are
 * static, so all TaskItem instances share them. When the thumbnail's bounds change, the inner
 * border is fitted to them and IdealSizeChanged is raised so the owner can lay the tile out again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Jalmetro.Common.RenderPanels;
using Jalmetro.Common.RenderPanels.Skinning;

using ObjectDockTray.Helpers;

namespace ObjectDockTray.Controls
{
    public partial class TaskItem : Item
    {
        /// <summary>
        /// Handle of the represented window; zero until SetWindow is called.
        /// </summary>
        IntPtr hwnd = IntPtr.Zero;

        public TaskItem()
        {
            InitializeComponent();


            // The inner border frames the DWM thumbnail, so it is shown only when DWM is
            // available.
            ThumbnailButtonInnerBorder.Visible = DWMAbstractionLayer.DWMAvailable;

            ThumbnailButton.StateChanged += new EventHandler(ThumbnailButton_StateChanged);
        }


        /// <summary>
        /// Only the topmost ancestor is tested, so a Tray further down the parent chain still
        /// yields null.
        /// </summary>
        public Tray ParentTray
        {
            get
            {
                Control topParent = this;
                while (topParent.Parent != null)
                {
                    topParent = topParent.Parent;
                }

                if (!(topParent is Tray))
                    return null;

                return (Tray)topParent;
            }
        }


        /// <summary>
        /// A press made over the close button is shown as hover, so the tile does not look pressed.
        /// While fading out, the Normal state is lifted to MouseOver so the tile keeps its
        /// highlight.
        /// </summary>
        void ThumbnailButton_StateChanged(object sender, EventArgs e)
        {
            if (ThumbnailButton.CurrentStateBase == SkinStyle.StateID.MouseDown)
            {
                if(this.CloseWindowButton.IsMouseOver)
                    ThumbnailButton.CurrentStateBase =SkinStyle.StateID.MouseOver;
            }

            if (FadingOut && this.Visible)
            {
                if (ThumbnailButton.CurrentStateBase == SkinStyle.StateID.Normal)
                    ThumbnailButton.CurrentStateBase = SkinStyle.StateID.MouseOver;
            }
        }


        public void SetWindow(IntPtr hwnd)
        {
            this.hwnd = hwnd;
            Thumbnail.SetWindow(hwnd);
            // The title is read once here and is not refreshed when the window's title changes.
            WindowTitle.Text = GetWindowTitle(hwnd);
        }

        /// <summary>
        /// Gets the window title, trimming away extra words known to clutter the window space
        /// </summary>
        /// <param name="hwnd">Window Handle</param>
        /// <returns>Window Title</returns>
        public string GetWindowTitle(IntPtr hwnd)
        {
            string retVal = Win32.GetWindowText(hwnd);
            // Every occurrence is removed, so "Page - Windows Internet Explorer" becomes "Page".
            retVal = retVal.Replace(" - Windows Internet Explorer", "");
            return retVal;
        }



        public event EventHandler IdealSizeChanged;
        
        /// <summary>
        /// Removes the height the thumbnail leaves unused: with a tile height of 150, Thumbnail
        /// height 111 and ThumbnailBounds height 80, the result is 150 - 31 = 119. The width is
        /// unchanged.
        /// </summary>
        public Size GetIdealSize()
        {
            Size retVal = this.Size;
            retVal.Height-= (Thumbnail.Height - Thumbnail.ThumbnailBounds.Height);
            return retVal;
        }


        public event EventHandler ThumbnailButtonClicked;

        void ThumbnailButton_MouseClick(object sender, MouseEventArgs e)
        {
            // Clicks land on ThumbnailButton, so IsMouseOver decides whether the click belongs to
            // the close button.
            if (CloseWindowButton.IsMouseOver)
            {
                CloseWindowButton_Click(CloseWindowButton, new EventArgs());
                return;
            }

            DWMAbstractionLayer.XPLivePreviewConfirmed();

            Win32.SwitchToThisWindow(hwnd, true);
            // The peek is cancelled before the event is raised, so handlers see no peek in
            // progress.
            ChangeAeroPeekWindow_Cancel(this.ParentForm);
            if (ThumbnailButtonClicked != null)
                ThumbnailButtonClicked(this, new EventArgs());
        }

        System.Windows.Forms.Timer WaitForHoverTimer = null;
        void ThumbnailButton_MouseEnter(object sender, EventArgs e)
        {
            if (WaitForHoverTimer == null)
            {
                // Created once, on the first hover; the tick stops the timer, so the delayed peek
                // fires once per hover.
                WaitForHoverTimer = new Timer();
                this.WaitForHoverTimer.Interval = 350;
                this.WaitForHoverTimer.Tick += new EventHandler((object a, EventArgs b) =>
                {
                    this.WaitForHoverTimer.Stop();
                    ChangeAeroPeekWindow(this.ParentForm, hwnd);                        
                });
            }

            // If another tile's peek is already showing, the peek switches at once instead of
            // waiting 350 ms.
            if (CurrentInAPeek)
            {
                this.WaitForHoverTimer.Enabled = false;
                ChangeAeroPeekWindow(this.ParentForm, hwnd);
            }
            else
                this.WaitForHoverTimer.Enabled = true;

            CloseWindowButton.Visible = true;
        }

        void ThumbnailButton_MouseLeave(object sender, EventArgs e)
        {
            if (this.WaitForHoverTimer != null)
                this.WaitForHoverTimer.Enabled = false;
            // Asking for IntPtr.Zero schedules the end of the peek after 300 ms. If another tile
            // is entered within that time, its request replaces this one and the peek moves to it
            // without first ending.
            ChangeAeroPeekWindow(this.ParentForm, IntPtr.Zero);

            if (!CloseWindowButton.IsMouseOver)
                CloseWindowButton.Visible = false;
        }

        #region Aero Peek stuff

        static bool CurrentInAPeek = false;

        /// <summary>
        /// hwndPeekNow is the window being peeked; hwndPeekNext is the target the next
        /// SwitchPeekDelay tick will apply.
        /// </summary>
        static IntPtr hwndPeekNext = IntPtr.Zero, hwndPeekNow = IntPtr.Zero; 

        void Thumbnail_ThumbnailBoundsChanged(object sender, EventArgs e)
        {
            // Undocking is needed before Bounds can place the border exactly over the thumbnail
            // rectangle.
            ThumbnailButtonInnerBorder.Dock = DockStyle.None;
            ThumbnailButtonInnerBorder.Bounds = Thumbnail.ThumbnailBounds;

            if (this.IdealSizeChanged != null)
                IdealSizeChanged(this, new EventArgs());
        }


        static void ChangeAeroPeekWindow_Cancel(Form ParentForm)
        {
            LastParent = ParentForm;

            hwndPeekNext = hwndPeekNow = IntPtr.Zero;
            CurrentInAPeek = false;
            if (SwitchPeekDelay != null)
                SwitchPeekDelay.Stop();
            DWMThumbnail.DwmpActivateLivePreview(IntPtr.Zero, ParentForm.Handle, false);
        }
        static void ChangeAeroPeekWindow(Form ParentForm, IntPtr hwndPeekNextNew)
        {
            if (ParentForm == null)
                return;

            LastParent = ParentForm;

            // A request matching the current or pending target only updates the pending target and
            // does not restart the timer. For example, re-entering tile A within 300 ms of leaving
            // it sets the target back to A.
            if (hwndPeekNextNew == hwndPeekNow || hwndPeekNextNew == hwndPeekNext)
            {
                hwndPeekNext = hwndPeekNextNew;
                return;
            }

            hwndPeekNext = hwndPeekNextNew;

            if (SwitchPeekDelay == null)
            {
                SwitchPeekDelay = new Timer();
                SwitchPeekDelay.Interval = 400;
                SwitchPeekDelay.Tick += new EventHandler((object o, EventArgs e) =>
                {
                    SwitchPeekDelay.Stop();
                    try
                    {
                    hwndPeekNow = hwndPeekNext;
                    Form FormRef = LastParent;
                    // If the form has been disposed, the peek is ended with no form handle.
                    if (FormRef.IsDisposed)
                    {
                        DWMThumbnail.DwmpActivateLivePreview(hwndPeekNow, IntPtr.Zero, false);
                        return;
                    }
                    // The owner form's handle is passed to the live preview when the form has one.
                    if (FormRef.Owner != null)
                        FormRef = FormRef.Owner;

                    if (hwndPeekNow == IntPtr.Zero)
                    {
                        CurrentInAPeek = false;
                        DWMThumbnail.DwmpActivateLivePreview(hwndPeekNow, FormRef.Handle, false);
                    }
                    else
                    {
                        CurrentInAPeek = true;
                        DWMThumbnail.DwmpActivateLivePreview(hwndPeekNow, FormRef.Handle, true);
                    }
                    } catch { }

                });
            }

            // Disabling and then re-enabling restarts the countdown with the new interval.
            SwitchPeekDelay.Enabled = false;
            // Ending a peek waits 300 ms, leaving time for another tile to take over; switching
            // between windows waits only 10 ms.
            if (hwndPeekNext == IntPtr.Zero)
                SwitchPeekDelay.Interval = 300;
            else
                SwitchPeekDelay.Interval = 10;
            SwitchPeekDelay.Enabled = true;
        }

        static Timer SwitchPeekDelay= null;
        static Form LastParent = null;
        #endregion

        public override string ToString()
        {
            return base.ToString() + ", WindowTitle: " + WindowTitle.Text;
        }

        private void CloseWindowButton_Click(object sender, EventArgs e)
        {
            // Ignores clicks while the button is hidden or fully transparent.
            if (!CloseWindowButton.Visible || CloseWindowButton.OpacityUse == 0.0)
                return;
            
            DWMAbstractionLayer.XPLivePreviewConfirmed();
            ChangeAeroPeekWindow_Cancel(this.ParentForm);
            // PostMessage does not wait, so the tile is removed whether or not the window actually
            // closes.
            Win32.PostMessage(hwnd, Win32.WM_SYSCOMMAND, (IntPtr)Win32.SC_CLOSE, IntPtr.Zero);

            CloseThisWindow();
        }

        /// <summary>
        /// The preview call runs on every call; the rest runs only once, guarded by FadingOut. If
        /// this is the last tile in its parent, the whole tray fades out; otherwise the tile is
        /// removed from its parent.
        /// </summary>
        public void CloseThisWindow()
        {
            DWMAbstractionLayer.ActivateLivePreview(0, IntPtr.Zero, IntPtr.Zero, 3);
            if (FadingOut)
                return;
            FadingOut = true;
            PreFadeOutDimentions = this.Size;
            PreFadeOutPadding = this.Padding;
            this.Thumbnail.Hide();

            if (this.Parent != null && ParentTray != null)
            {
                if (this.Parent.Controls.Count == 1)
                    ParentTray.FadeOutAndClose_NoMove();
                else
                    this.Parent.Controls.Remove(this);
            }
        }

        void ThumbnailButton_MouseMove(object sender, MouseEventArgs e)
        {
            // The close button's highlight is driven from here, because mouse moves arrive at
            // ThumbnailButton.
            SkinStyle.StateID state = SkinStyle.StateID.Normal;
            if (CloseWindowButton.IsMouseOver)
                state = SkinStyle.StateID.MouseOver;
            CloseWindowButton.CurrentStateBase = state;
        }
        /// <summary>
        /// Size and padding captured when the fade-out starts.
        /// </summary>
        Size PreFadeOutDimentions;
        Padding PreFadeOutPadding;

        /// <summary>
        /// Set by CloseThisWindow; it also changes how ThumbnailButton_StateChanged handles the
        /// Normal state.
        /// </summary>
        bool FadingOut = false;



    }
}
