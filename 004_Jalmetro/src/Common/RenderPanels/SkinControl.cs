/*
 * Implements a WinForms user control whose background is drawn from a named skin fetched through
 * SkinFactory, with one bitmap per state, optional cross-fading between states, opacity, and text
 * drawn on top. A static version counter lets every instance notice that skins must be reloaded:
 * reading SkinSet compares the counter with the instance's copy and calls ReloadSkin, which
 * fetches the skin, drops old bitmaps, reapplies the state and autosizes. Mouse events and the
 * Selected and Enabled flags set a base state, and UpdateState picks the matching skin bitmap.
 * With fading on, UpdateState animates entries in a bitmap table that Render walks under a lock.
 * Outside the designer OnPaint draws nothing; drawing is done by Render, and redraw requests go to
 * a RenderedLayer parent form.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels.Animation;
using Jalmetro.Common.RenderPanels.Skinning;
using System.Drawing.Design;
using System.ComponentModel;
using Jalmetro.Common.RenderPanels.Skinning.Utils;
using Jalmetro.Common.Helpers;
using System.Reflection;
namespace Jalmetro.Common.RenderPanels
{
	/// <summary>
	/// A Control with background from a skin.
	/// 
	/// This class can host children that are not SkinnedControls (i.e. it can host a standard button).
	/// </summary>
	[System.ComponentModel.Designer(typeof(Jalmetro.Common.RenderPanels.Skinning.MyControlDesigner))]
	public class SkinControl : UserControl, StatedControl ,SkinnedControl
	{
		#region Fading control
		/// <summary>
		/// Frame count passed to every AnimationElement created for a state fade in UpdateState.
		/// </summary>
		private const int FadeControlFrames = 6;
		#endregion
		#region Skinning
		/// <summary>
		/// Skin returned by SkinSet; ReloadSkin replaces it whenever this instance's version number
		/// differs from the global one.
		/// </summary>
		SkinStyle SkinCached = new SkinStyle();
		/// <summary>
		/// Starts at 0 while NeedReloadReference_Global starts at 1, so the first read of SkinSet
		/// always loads the skin; after that ReloadSkin copies the global value here.
		/// </summary>
		public uint NeedReloadReference_LastLocal = 0;
		private string _SkinName = "";
		/// <summary>
		/// Set by the first size change; in the designer, the Skin setter reads it to decide
		/// whether a newly chosen skin may resize the control.
		/// </summary>
		bool _HasBeenResized = false;
		bool _OmitCenter = false;
		/// <summary>
		/// Starts as the shared transparent brush, so turning on OmitCenter alone leaves the center
		/// unfilled until a colour is chosen.
		/// </summary>
		SolidBrush _OmitCenterColorBrush = _TransparentSolidBrush;
		#endregion
		#region Autosizing control
		private bool _AutoSizeToSkin = false;
		/// <summary>
		/// None leaves size to the skin. Width fits the width to the text while the height comes
		/// from the skin or stays as it is. Both fits width and height to the text.
		/// </summary>
		public enum AutoSizeToTextMode
		{
			None,
			Width,
			Both
		}
		private AutoSizeToTextMode _AutoSizeToText = AutoSizeToTextMode.None;
		#endregion
		#region Transparency/Opacity
		private bool _TransparentBackground = false;
		/// <summary>
		/// Ensures the BackColorChanged handler that keeps the background transparent is attached
		/// only once per instance.
		/// </summary>
		bool _TransparentBackgroundWatchInstalled = false;
		public double _Opacity = 1;
		/// <summary>
		/// Product of the Opacity of all ancestor SkinControls, as last computed by
		/// UpdateRootOpacity.
		/// </summary>
		public double _RootOpacity = 1;
		private bool _FadeControl = false;
		private bool _PassThroughMouseMessages = false;
		#endregion
		#region States
		/// <summary>
		/// State seen by the previous UpdateState; StateChanged is raised only when the state
		/// differs from it.
		/// </summary>
		SkinStyle.StateID LastKnownState = SkinStyle.StateID.Default;
		/// <summary>
		/// Always one of the four unselected states: the setter folds selected values down, and
		/// CurrentState adds 4 when Selected is true.
		/// </summary>
		SkinStyle.StateID _CurrentStateBase = SkinStyle.StateID.Default;
		bool _Selected = false;
		#endregion
		#region Drawing bitmaps
		/// <summary>
		/// In fade mode, holds every bitmap still being drawn together with its fade animation.
		/// Render draws all of them. Access is guarded by locking this dictionary because tick
		/// handlers remove entries from it.
		/// </summary>
		System.Collections.Generic.Dictionary<SkinBitmap, AnimationElement> FadingBitmaps = new Dictionary<SkinBitmap, AnimationElement>();
		/// <summary>
		/// Bitmap for the current state. It is null after a reload or a switch of
		/// FadeBetweenStates, so the next UpdateState treats the state as new.
		/// </summary>
		SkinBitmap CurrentSkinBitmap = null;
		/// <summary>
		/// Animation of the bitmap that last became current; it is faded toward 0 when a later
		/// state replaces that bitmap.
		/// </summary>
		AnimationElement CurrentSkinBitmapAni = null;
		#endregion
		protected int IsInWMPaint = 0;
		protected int IsInWMPrintClient = 0;
		public SkinControl()
		{
			InitializeComponent();
			// Double clicks are not reported as DoubleClick, and all painting happens in WM_PAINT
			// with the background-erase message ignored.
			this.SetStyle(ControlStyles.StandardDoubleClick, false);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
		}
		private void InitializeComponent()
		{
			this.SuspendLayout();
			// 
			// SkinControl
			// 
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "SkinControl";
			this.Size = new System.Drawing.Size(59, 22);
			this.ResumeLayout(false);

		}
		#region Reloading Skin
		/// <summary>
		/// Every read first checks the reload counter, so reading this property can reload the skin
		/// and, through ReloadSkin, rerun UpdateState and autosizing.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public SkinStyle SkinSet
		{
			get
			{
				KeepSkinFresh();
				return SkinCached;
			}
		}
		/// <summary>
		/// The lookup uses the current Skin name as it stands, including an empty name.
		/// </summary>
		private SkinStyle LoadSkin()
		{
			return SkinFactory.GetSkin(this.Skin);
		}
		/// <summary>
		/// Compares this instance's version with the static NeedReloadReference_Global.
		/// Incrementing the global value, as the padding editors do, makes every instance reload on
		/// its next SkinSet read.
		/// </summary>
		private void KeepSkinFresh()
		{
			if (NeedReloadReference_LastLocal == NeedReloadReference_Global)
				return;
			ReloadSkin();
		}
		/// <summary>
		/// Clearing FadingBitmaps and CurrentSkinBitmap drops bitmaps from the old skin, so
		/// UpdateState always finds a change and installs the new state's bitmap.
		/// </summary>
		private void ReloadSkin()
		{
			SkinCached = LoadSkin();
			FadingBitmaps.Clear();
			CurrentSkinBitmap = null;
			// The version must be copied before UpdateState runs, because UpdateState reads
			// SkinSet; with the old version still stored, that read would call ReloadSkin again
			// recursively.
			NeedReloadReference_LastLocal = NeedReloadReference_Global;
			UpdateState();
			DoAutosize();
		}
		#endregion
		
		#region SkinNameHandling
		/// <summary>
		/// Applies only when AutoSizeToSkin is on and the primary bitmap has a positive size. In
		/// Width text mode only the height comes from the skin, since the width follows the text.
		/// In None mode the whole primary size is used. In Both mode, text autosizing sets
		/// everything.
		/// </summary>
		private void DoSkinAutosize()
		{
			if (AutoSizeToSkin && SkinSet != null && SkinSet.Primary != null && (SkinSet.Primary.Size.Width > 0 && SkinSet.Primary.Size.Height > 0))
			{
				if (AutoSizeToText == AutoSizeToTextMode.Width)
					this.Height = SkinSet.Primary.Size.Height;
				else if (AutoSizeToText == AutoSizeToTextMode.None)
					this.Size = SkinSet.Primary.Size;
			}
		}
		public override string ToString()
		{
			return base.ToString() + ", Text: " + this.Text + ", Skin: " + this.Skin;
		}
		#endregion
		#region Control's Background Properties
		/// <summary>
		/// The 'Skin' file to load.
		/// </summary>
		[DefaultValue("")]
		[System.ComponentModel.Category("Appearance - Skin")]
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Description("Image to use as background")]
		[TypeConverter(typeof(SkinNamesTypeConverter))]
		[NotifyParentProperty(true)]
		public string Skin
		{
			get { return _SkinName; }
			set
			{
				// Names that differ only in case or in surrounding spaces count as the same skin.
				// A null value throws here, because ToLower is called on it.
				if (_SkinName.ToLower().Trim() == value.ToLower().Trim())
					return;
				// In the designer, AutoSizeToSkin is forced on for the reload when a skin is being
				// replaced or the control has never been resized, so the control snaps to the new
				// skin's size; the old setting is restored afterward. Each actual change of
				// AutoSizeToSkin itself calls ReloadSkin.
				bool hold_value = AutoSizeToSkin;
				if (DesignerHelper.IsInDesigner && _SkinName != "")
					AutoSizeToSkin = true;
				else if (DesignerHelper.IsInDesigner && !_HasBeenResized)
					AutoSizeToSkin = true;
				_SkinName = value;
				ReloadSkin();
				this.Update();
				AutoSizeToSkin = hold_value;
			}
		}
		protected override void OnSizeChanged(EventArgs e)
		{
			// After this flag is set, choosing the first skin in the designer no longer forces the
			// control to the skin's size.
			_HasBeenResized = true;
			DoAutosize();
			base.OnSizeChanged(e);
		}
		/// <summary>
		/// Region around edge of control to leave unstretched while stretching the inside.
		/// </summary>
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Category("Appearance - Skin")]
		[NotifyParentProperty(true)]
		[Editor(typeof(SkinPaddingUIEditor), typeof(UITypeEditor)),
		System.ComponentModel.Description("Region around edge of control to draw before stretching. Click '...' to exit.")]
		public System.Windows.Forms.Padding SkinMargins
		{
			// Assignments are ignored; the value always comes from the loaded skin's primary
			// bitmap, so reading it throws when SkinSet or its Primary is null.
			set
			{ }
			get
			{
				return SkinSet.Primary.Margin;
			}
		}
		/// <summary>
		/// Region around edge of control to expand outside the control.
		/// </summary>
		[System.ComponentModel.Description("Region around edge of control to expand outside the control. Click '...' to exit.")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		[Editor(typeof(SkinOutterPaddingUIEditor), typeof(UITypeEditor))]
		[System.ComponentModel.Category("Appearance - Skin")]
		public System.Windows.Forms.Padding SkinOutterMargins
		{
			// Follows the same pattern as SkinMargins, reading the primary bitmap's outer margin.
			set
			{ }
			get
			{
				return SkinSet.Primary.OutterMargin;
			}
		}
		/// <summary>
		/// Region around edge of control to consider when auto-sizing the control to fit text.
		/// </summary>
		[System.ComponentModel.Category("Appearance - Skin")]
		[NotifyParentProperty(true)]
		[RefreshProperties(RefreshProperties.All)]
		[System.ComponentModel.Description("Padding for text-auto-sizing controls.")]
		public new Padding Padding
		{
			get
			{
				return base.Padding;
			}
			set
			{
				if (base.Padding == value)
					return;
				base.Padding = value;
				// Padding widens the text autosize result and insets the text drawn in Render, so
				// a change re-runs autosizing.
				DoAutosize();
			}
		}
		/// <summary>
		/// Whether or not to omit drawing the center of the control. This is useful if your skin has a transparent center. Optimizes drawing time by skipping drawing the center. 
		/// Default value = false.
		/// </summary>
		[System.ComponentModel.Category("Appearance - Advanced")]
		[System.ComponentModel.Description("If 'True', the center of the skin image is not drawn during draws, for performance optimization.")]
		[DefaultValue(false)]
		public bool OmitCenter
		{
			get { return _OmitCenter; }
			set
			{
				if (_OmitCenter == value)
					return;
				_OmitCenter = value;
				// Outside the designer, the new value takes effect only at the next render
				// requested elsewhere.
				if (DesignerHelper.IsInDesigner)
					this.ReRender();
			}
		}
		/// <summary>
		/// The color the center is filled with when OmitCenter is enabled.
		/// </summary>
		[System.ComponentModel.Description("If 'OmitCenter' is set to 'True', the center is instead filled with this color.")]
		[System.ComponentModel.Category("Appearance - Advanced")]
		public Color OmitCenterColor
		{
			get { return _OmitCenterColorBrush.Color; }
			set
			{
				if (value == OmitCenterColor)
					return;
				// Transparent reuses the shared static brush instead of allocating a new one;
				// Render fills the center only when the brush colour is not transparent.
				if (value == Color.Transparent)
					_OmitCenterColorBrush = _TransparentSolidBrush;
				else
					_OmitCenterColorBrush = new SolidBrush(value);
				if (DesignerHelper.IsInDesigner)
					this.ReRender();
			}
		}
		[Editor(typeof(OpenSkinFolderUIEditor), typeof(UITypeEditor))]
		[System.ComponentModel.Category("Appearance - Skin")]
		[RefreshProperties(RefreshProperties.All)]
        [Description("Press '...' to open the skin folder")]
		[NotifyParentProperty(true)]
		public string OpenSkinFolder
		{
			// Assignments are ignored and the value always reads as an empty string; the property
			// only carries the editor attribute that shows the '...' button.
			set
			{ }
			get
			{
				return "";
			}
		}

        [Bindable(false)]
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool AutoSize
        {
            // Always reports true, while assignments still go to the base property; the property
            // is hidden from the designer and from serialization.
            get
            {
                return true;
            }
            set
            {
                base.AutoSize = value;
            }
        }

		/// <summary>
		/// Whether or not this control should change its size to the size of the original skin image.
		/// </summary>
		[System.ComponentModel.Description("Autosize to the size of the original image")]
		[System.ComponentModel.Category("Appearance - Skin")]
		[DefaultValue(false)]
		public bool AutoSizeToSkin
		{
			get
			{
				return _AutoSizeToSkin;
			}
			set
			{
				if (_AutoSizeToSkin == value)
					return;
				_AutoSizeToSkin = value;
				// The skin is re-fetched and the state reapplied before sizing, not just
				// autosized.
				ReloadSkin();
			}
		}
		/// <summary>
		/// Autosize to the text within the control. This value overrides AutoSizeToSkin.
		/// </summary>
		[System.ComponentModel.Category("Appearance - Skin")]
		[System.ComponentModel.Description("Autosize to the text of the control (overrides autosize-to-skin)")]
		public AutoSizeToTextMode AutoSizeToText
		{
			get
			{
				return _AutoSizeToText;
			}
			set
			{
				if (_AutoSizeToText == value)
					return;
				_AutoSizeToText = value;
				// Changing the mode resizes at once, through both skin and text autosizing.
				DoAutosize();
			}
		}
		#endregion
		#region Unique Drawing Options
		public static bool WBSkinningEnabled = false;

		/// <summary>
		/// Whether or not to use transparent drawing. Enables drawing through the parent control.
		/// </summary>
		[System.ComponentModel.DefaultValue(false)]
		[System.ComponentModel.Category("Appearance - Tweaks")]
		[NotifyParentProperty(true)]
		[System.ComponentModel.Description("Blend this control with the elements behind it (mandetory if embedded in RenderPanel)")]
		[RefreshProperties(RefreshProperties.All)]
		public bool TransparentBackground
		{
			get
			{
				return _TransparentBackground;
			}
			set
			{
				if (_TransparentBackground == value)
					return;
				_TransparentBackground = value;
				// BackColor becomes Transparent whenever this value changes, including when it is
				// turned off; the handler below re-forces transparency only while the flag is
				// true.
				this.BackColor = Color.Transparent;
				// The handler is attached at most once and stays attached; while the flag is on,
				// any later BackColor change is reverted to Transparent.
				if (!_TransparentBackgroundWatchInstalled)
					this.BackColorChanged += delegate {
						if (this.TransparentBackground && this.BackColor != Color.Transparent)
							this.BackColor = Color.Transparent;
					};
				_TransparentBackgroundWatchInstalled = true;
				if (DesignerHelper.IsInDesigner)
					this.ReRender();
			}
		}
		/// <summary>
		///  Gets or sets the visibility (from 0-1) of this control. The default value is '1.0', or, completely visible.
		/// </summary>
		[System.ComponentModel.Description("Visibility (from 0.0 to 1.0) of this control")]
		[System.ComponentModel.Category("Appearance - Tweaks")]
		public double Opacity
		{
			get
			{
				return _Opacity;
			}
			set
			{
				// Stored without a range check or a redraw; the new value takes effect at the next
				// Render.
				_Opacity = value;
			}
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public double OpacityUse
		{
			get
			{
				// Effective opacity used by Render. For example, Opacity 0.5 under a root value of
				// 0.8 gives 0.4, which turns a full alpha of 255 into 102.
				return this.Opacity * this._RootOpacity;
			}
		}
		/// <summary>
		/// Recalculate the combined opacity of the parent SkinControls.
		/// </summary>
		/// <returns></returns>
		public double UpdateRootOpacity()
		{
			// Multiplies the Opacity of every SkinControl ancestor and skips other control types,
			// so parents at 0.5 and 0.8 give 0.4. _RootOpacity is not recomputed when ancestors or
			// their opacity change, so this method has to be called after such changes.
			double opacity = 1;
			Control ancestor = this.Parent;
			while (ancestor != null)
			{
				if (ancestor is SkinControl)
					opacity *= ((SkinControl)ancestor).Opacity;
				ancestor = ancestor.Parent;
			}
			if (opacity == this._RootOpacity)
				return _RootOpacity;
			this._RootOpacity = opacity;
			return _RootOpacity;
		}
		/// <summary>
		/// A fast static method that tells whether a control is visible within its direct parent.
		/// </summary>
		/// <param name="c"></param>
		/// <returns></returns>
		public static bool IsControlInView(System.Windows.Forms.Control c)
		{
			// A control with no parent counts as in view even if it is hidden, because the parent
			// check comes first. Only the direct parent is tested: both Visible flags, and whether
			// Bounds, which is in the parent's client coordinates, overlaps the parent's client
			// area.
			if (c.Parent == null)
				return true;
			if (!c.Visible)
				return false;
			if (!c.Parent.Visible)
				return false;
			if (!c.Parent.ClientRectangle.IntersectsWith(c.Bounds))
				return false;
			return true;
		}
		/// <summary>
		/// Gets whether or not this control is on-screen.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsInView
		{
			get
			{
				return IsControlInView(this);
			}
		}
		/// <summary>
		/// Enable fading when switching between state.
		/// </summary>
		[DefaultValue(false)]
		[System.ComponentModel.Category("Appearance - Tweaks")]
		public bool FadeBetweenStates
		{
			get
			{
				return _FadeControl;
			}
			set
			{

				if (_FadeControl == value)
					return;
				_FadeControl = value;
				// Cleared so UpdateState sees a change and sets the current bitmap up for the new mode.
				CurrentSkinBitmap = null;
				UpdateState();
			}
		}
		/// <summary>
		/// When enabled, mouse messages pass through to the window beneath this window (except in Design Mode).
		/// </summary>
		[System.ComponentModel.Description("When enabled, mouse messages pass through to the window beneath this window (except in Design Mode)")]
		[System.ComponentModel.Category("Appearance - Tweaks")]
		[DefaultValue(false)]
		public bool PassThroughMouseMessages
		{
			get
			{
				return _PassThroughMouseMessages;
			}
			set
			{
				// WndProc reads this on every WM_NCHITTEST, so a change applies immediately
				// without recreating the handle.
				_PassThroughMouseMessages = value;
			}
		}
		#endregion

		public static Animation.AnimationTimer MainTimer
		{
			get { return _MainTimer; }
		}
		#region State
		public event EventHandler StateChanged;
		public event EventHandler SelectedChanged;
		/// <summary>
		/// Whether or not this control is selected.
		/// </summary>
		[System.ComponentModel.Category("Appearance - Tweaks")]
		[DefaultValue(false)]
		public bool Selected
		{
			get
			{
				return _Selected;
			}
			set
			{
				if (_Selected == value)
					return;
				_Selected = value;
				// UpdateState runs before SelectedChanged, so handlers of that event see the
				// selected bitmap already applied and StateChanged already raised.
				UpdateState();
				if (SelectedChanged != null)
					SelectedChanged(this, new EventArgs());
			}
		}
		/// <summary>
		/// Get the base state that this control is currently in ('Default', 'DefaultMouseover', 'DefaultPressed', 'DefaultDisabled'). This is not to be confused with 'CurrentState', which additionally includes a state that declares this control being 'Selected'.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public SkinStyle.StateID CurrentStateBase
		{
			get
			{
				return _CurrentStateBase;
			}
			set
			{
				// Values above 3 are selected variants, since CurrentState adds 4 for them; they
				// are folded back, so 6 is stored as 2. Setting an unchanged value returns early,
				// so repeated mouse moves do not re-run UpdateState.
				if ((int)value > 3)
					value = value - 4;
				if (_CurrentStateBase == value)
					return;
				_CurrentStateBase = value;
				UpdateState();
			}
		}
		/// <summary>
		/// Gets the state of this control, which is one of the following;
		/// 
		/// 'Default', 'DefaultMouseover', 'DefaultPressed', 'DefaultDisabled', 'DefaultSelected', 'DefaultSelectedMouseover', 'DefaultSelectedPressed', 'DefaultSelectedDisabled'
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public SkinStyle.StateID CurrentState
		{
			get
			{
				//force the disable version of the state when disabled
				if (!((_CurrentStateBase == SkinStyle.StateID.DefaultDisabled) == !this.Enabled))
					CurrentStateBase = (this.Enabled ? SkinStyle.StateID.Default : SkinStyle.StateID.DefaultDisabled);
				//detect if this control is in a selected state
				if (Selected == false)
					return _CurrentStateBase;
				// A selected state sits 4 above its base state; a base of 1 with Selected true
				// gives 5.
				return (SkinStyle.StateID)((int)(_CurrentStateBase) + 4);
			}
		}
        /// <summary>
        /// Always reports false, whatever the actual keyboard focus.
        /// </summary>
        public override bool Focused {
            get {
                return false;
            }
        }
		public bool IsMouseOver
		{
			get
			{
                if (this.IsDisposed)
                    return false;
                // Without a live form the cursor is not mapped, and false is returned.
                var fm = this.FindForm();
                if (fm == null || fm.IsDisposed)
                    return false;
                // The cursor position is mapped into client coordinates and tested against the
                // full control size.
                var rect = new Rectangle(0, 0, this.Width, this.Height);
                return rect.Contains(this.PointToClient(Cursor.Position));
			}
		}
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// While the control is pressed, mouse moves keep the pressed state, so dragging inside
			// the control keeps the pressed look.
			if (CurrentStateBase != SkinStyle.StateID.DefaultPressed)
				CurrentStateBase = SkinStyle.StateID.DefaultMouseover;
			base.OnMouseMove(e);
		}
		protected override void OnMouseEnter(EventArgs e)
		{
			base.OnMouseEnter(e);
		}
		protected override void OnMouseLeave(EventArgs e)
		{
			this.CurrentStateBase = SkinStyle.StateID.Default;
			base.OnMouseLeave(e);
		}
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.CurrentStateBase = SkinStyle.StateID.DefaultPressed;
			base.OnMouseDown(e);
		}
		protected override void OnMouseUp(MouseEventArgs e)
		{
			// A release over the control returns to the mouse-over state; a release elsewhere
			// returns to the default state.
			if (this.IsMouseOver)
				this.CurrentStateBase = SkinStyle.StateID.DefaultMouseover;
			else
				this.CurrentStateBase = SkinStyle.StateID.Default;
			base.OnMouseUp(e);
		}
		public void UpdateState()
		{
			// Reading SkinSet here can trigger ReloadSkin, which calls UpdateState itself; that
			// inner call finishes before this one continues.
			if (SkinSet == null)
				return;
			if (CurrentState != LastKnownState)
			{
				if (StateChanged != null)
					StateChanged(this, new EventArgs());
			}
			LastKnownState = CurrentState;
			var NewSkinBitmap = SkinSet[CurrentState];
			//Skip this if our skin was not updated.
			if(NewSkinBitmap == CurrentSkinBitmap)
				return; //already in that state!
			// This local copy shadows the field so that fading stays off in the designer.
			bool _FadeControl = this._FadeControl;
			if (DesignerHelper.IsInDesigner)
				_FadeControl = false;
			if (_FadeControl)
			{
				//This is the object we will use to draw. This makes a fade to a new state:
				//  [PICTURE] <- [Alpha] <- [AniElement] <- [Timer]
				lock (FadingBitmaps)
				{
					if (NewSkinBitmap == CurrentSkinBitmap)
						return; //already in that state!
					// The bitmap being replaced; it is null on first use or after a reload.
					SkinBitmap toFade = CurrentSkinBitmap;
					AnimationElement Ani = null;
					CurrentSkinBitmap = NewSkinBitmap;
					// Each bitmap gets one animation, created on first use and reused while the
					// bitmap stays in the table.
					if (!FadingBitmaps.ContainsKey(NewSkinBitmap))
					{
						Ani = null;
						// The last constructor argument is 255 when there is no previous bitmap to
						// fade from, and 0 otherwise.
						if (toFade == null)
							Ani = new AnimationElement(MainTimer, this, FadeControlFrames, 255);
						else
							Ani = new AnimationElement(MainTimer, this, FadeControlFrames, 0);
						// The handler captures this call's bitmap and animation. When the value
						// reaches 0 the entry is removed, so Render stops drawing it and the table
						// does not grow. Every tick requests a redraw.
						Ani.Tick += delegate(object a1, EventArgs b1)
						{
							lock (FadingBitmaps)
							{
								if (Ani.Value == 0)
								{
									if (FadingBitmaps.ContainsKey(NewSkinBitmap))
										FadingBitmaps.Remove(NewSkinBitmap);
								}
								this.ReRender();
							}
						};
						FadingBitmaps.Add(NewSkinBitmap, Ani);
					}
					// A previous bitmap of type Default is never faded out, so it stays in the
					// table and keeps being drawn under later states; other previous bitmaps fade
					// to 0 and are then removed.
					if (CurrentSkinBitmapAni != null && toFade != null && toFade.Type != SkinStyle.StateID.Default)
						CurrentSkinBitmapAni.TransitionTo(0);
					// The new bitmap is sent toward 255 whether it was just created or was fading
					// out, so a quick return to a state reverses its fade rather than restarting
					// it.
					CurrentSkinBitmapAni = FadingBitmaps[NewSkinBitmap];
					FadingBitmaps[NewSkinBitmap].TransitionTo(255);
				}
			}
			// Both paths end here; in fade mode CurrentSkinBitmap was already set inside the lock.
			CurrentSkinBitmap = NewSkinBitmap;
			ReRender();
		}
		/// <summary>
		/// Ends all running fades at once: each animation is reset to its ToPublic value and a tick
		/// is raised by hand, so entries at 0 are removed and a redraw is requested.
		/// </summary>
		public void ForceEndFade()
		{
			lock (FadingBitmaps)
			{
				// A copy is walked, since a fade that ends at 0 leaves the table in its tick.
				foreach (var key in new List<KeyValuePair<SkinBitmap, AnimationElement>>(FadingBitmaps))
				{
					key.Value.Reset(key.Value.ToPublic);
					key.Value.OnTick(this, new EventArgs());
				}
			}
		}
		#endregion

		#region Control Drawing
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Outside the designer, the background is not painted here at all.
			if (!DesignerHelper.IsInDesigner)
				return;
			if (this.TransparentBackground && this.BackColor != System.Drawing.Color.Transparent)
				this.BackColor = Color.Transparent;
			base.OnPaintBackground(e);
		}
		protected override void OnPaint(PaintEventArgs e)
		{
			// Outside the designer nothing is painted here; the skin and text appear only when
			// Render is called with a Graphics.
			if (!DesignerHelper.IsInDesigner)
				return;
            SkinFactory.ReloadSkin();
			if (DesignerHelper.IsInDesigner)
			{
				if (this.TransparentBackground)
				{
					// A failure to set BackColor during a designer paint is ignored, so painting
					// continues.
					try
					{
						if(this.BackColor != Color.Transparent)
							this.BackColor = Color.Transparent;
					}
					catch { }
				}
			}
			Render(e.Graphics, new Region(e.ClipRectangle));
		}
		internal virtual void Render(Graphics g, Region Clip)
		{
			bool _FadeControl = this._FadeControl;
			if (DesignerHelper.IsInDesigner)
				_FadeControl = false;
			double _Opacity = OpacityUse;
			// A combined opacity of zero skips both the skin and the text.
			if (_Opacity == 0)
				return; //don't draw if its not visible
			// transparent background means to make background
			// blank and let skin show through.
			// but for an undefined control we don't want anything blank
			// so just take the backcolor of the control (same as applying a skin)
			if (!this.TransparentBackground && this.Skin == "" && this.BackColor != Color.Transparent)
			{
				using (SolidBrush brush = new SolidBrush(this.BackColor))
					g.FillRectangle(brush, this.ClientRectangle);
			}
			// The alpha for each draw is the fade value scaled by OpacityUse and rounded: a fade
			// value of 200 at opacity 0.5 draws with alpha 100. Without fading, 255 is scaled
			// instead.
			if (_FadeControl)
			{
				lock (FadingBitmaps)
				{
					foreach (KeyValuePair<SkinBitmap, AnimationElement> b in FadingBitmaps)
					{
						if (b.Value.Value == 0)
							continue; //Skip this if it is transparent
						// ValueNoCurve sets the alpha, while Value is used only to skip entries
						// that have fully faded out.
						double ToFade = b.Value.ValueNoCurve;
						b.Key.Draw(g, new Rectangle(0, 0, this.Width, this.Height), (int)Math.Round(ToFade * _Opacity), _OmitCenter);
						// The center is filled only when OmitCenter is on and a non-transparent
						// colour is set, at the same alpha as the bitmap.
						if (_OmitCenter && _OmitCenterColorBrush.Color != Color.Transparent)
							b.Key.FillCenter(g, new Rectangle(0, 0, this.Width, this.Height), (int)Math.Round(ToFade * _Opacity), _OmitCenterColorBrush);
					}
				}
			}
			else
			{
				if (CurrentSkinBitmap != null)
				{
					CurrentSkinBitmap.Draw(g, new Rectangle(0, 0, this.Width, this.Height), (int)Math.Round(255 * _Opacity), _OmitCenter);
					if (_OmitCenter && _OmitCenterColorBrush.Color != Color.Transparent)
						CurrentSkinBitmap.FillCenter(g, new Rectangle(0, 0, this.Width, this.Height), (int)Math.Round(255 * _Opacity), _OmitCenterColorBrush);
				}
			}

			// The text area is the client area inset by Padding; a 100×30 control with Padding 5
			// on every side gives (5, 5, 90, 20).
			var xrect = this.ClientRectangle;
			xrect.Offset(this.Padding.Left, this.Padding.Top);
			xrect.Width = xrect.Width - this.Padding.Horizontal;
			xrect.Height = xrect.Height - this.Padding.Vertical;
			DrawControlText(g, this.Text, xrect, this.Font, this.ForeColor, this.TextAlign, AutoEllipsis, UseCompatibleTextRendering);
		}
		internal static void DrawLabel(Graphics g, Label control)
		{
			// The OnPaint lookup happens once and is cached in a static field for all later calls;
			// it is Label's, which calls a subclass's override, so it serves every label.
			if (miOnPaintLabel == null)
			{
				var labelType = typeof(Label);
				miOnPaintLabel = labelType.GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy,
					null, new[] { typeof(PaintEventArgs) }, null);
			}
			if (miOnPaintLabel == null)
				return;
			// The paint args cover the Graphics clip bounds rounded to whole pixels. Exceptions
			// from the label's own painting are swallowed, and the args are always disposed.
			var e = new PaintEventArgs(g, Rectangle.Round(g.ClipBounds));
			try
			{
				miOnPaintLabel.Invoke(control, new object[] { e });
			}
			catch { }
			finally
			{
				if (e != null)
					e.Dispose();
			}
		}
		/// <summary>
		/// Uses the same reflective pattern as DrawLabel, with its own cached MethodInfo for
		/// PictureBox.
		/// </summary>
		internal static void DrawPictureBox(Graphics g, PictureBox control)
		{
			if (miOnPaintPictureBox == null)
			{
				var pictureBoxType = typeof(PictureBox);
				miOnPaintPictureBox = pictureBoxType.GetMethod("OnPaint", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy,
					null, new[] { typeof(PaintEventArgs) }, null);
			}
			if (miOnPaintPictureBox == null)
				return;
			var e = new PaintEventArgs(g, Rectangle.Round(g.ClipBounds));
			try
			{
				miOnPaintPictureBox.Invoke(control, new object[] { e });
			}
			catch { }
			finally
			{
				if (e != null)
					e.Dispose();
			}
		}
		/// <summary>
		/// Both fields are filled on first use. If a lookup finds nothing the field stays null, so
		/// every later call repeats the lookup and returns without drawing.
		/// </summary>
		private static MethodInfo miOnPaintLabel = null;
		private static MethodInfo miOnPaintPictureBox = null;
		#endregion
		#region Text drawing
		private void DoAutosize()
		{
			// Skin sizing runs first and text sizing second, so in Width mode the skin sets the
			// height and the text then sets the width.
			DoSkinAutosize();
			DoTextAutosize();
		}
		/// <summary>
		/// Auto-size text to fit the control's area. Doesn't support multi-line texts.
		/// To use this, first make a normal skinned control. Then switch the 'AutoSizeToText' property to 'Width'=fit to text-width and keep the same height 'Both' = fit to both width and height of text (depending on size of font)
		/// </summary>
		private void DoTextAutosize()
		{
			if (this.AutoSizeToText == AutoSizeToTextMode.None)
				return;
			// Blank or whitespace-only text leaves the size unchanged.
			if (Text.Trim() == "")
				return;
			using (Graphics g = this.CreateGraphics())
			{
				Size s = GetControlTextSize(g, this.Text, this.Font, UseCompatibleTextRendering);
				if (s == default(Size))
					return;
				// For example, a measured 42×16 with Padding 3 on each side becomes 48×22; in
				// Width mode the height is then reset to the current height.
				s.Width += Padding.Horizontal;
				s.Height += Padding.Vertical;
				if (AutoSizeToText == AutoSizeToTextMode.Width)
					s.Height = this.Height;
				// Size is assigned only on a change. The assignment raises OnSizeChanged, which
				// runs DoAutosize again; that pass measures the same size and stops.
				if (s != this.Size)
					this.Size = s;
			}
		}
		internal static System.Drawing.Size GetControlTextSize(Graphics g, string Text, Font Font, bool UseCompatibleTextRendering)
		{
			// Empty text gives default(Size), 0×0, which DoTextAutosize treats as nothing to do.
			if (Text == "")
				return default(Size);
			System.Drawing.SizeF textSize = new System.Drawing.SizeF();
			// Measured the way DrawControlText draws: with GDI+ before Vista, else with GDI.
			if (!Win32.IsVista())
				textSize = g.MeasureString(Text, Font);
			else
				textSize = System.Windows.Forms.TextRenderer.MeasureText(g, Text, Font);
			// Ceiling rounds up, so 41.3 × 15.2 becomes 42 × 16.
			return Size.Ceiling(textSize);
		}
		internal static void DrawControlText(Graphics g,string Text,Rectangle Bounds,Font Font,Color TextColor,ContentAlignment TextAlign,bool AutoEllipsis,bool UseCompatibleTextRendering)
		{
			// Nothing is drawn for empty text, an area under 2 pixels in either direction, or a
			// transparent colour.
			if (Text == "" || Bounds.Width < 2 || Bounds.Height < 2 || TextColor == Color.Transparent)
				return; //don't draw at all
			if (!Win32.IsVista())
				TextColor = Color.FromArgb(255, TextColor);
			var ShadowText = true;
			// Because ShadowText is fixed at true, this branch is taken exactly when IsVista is
			// false, and the text is drawn with GDI+ DrawString.
			if ((!UseCompatibleTextRendering && !ShadowText) || !Win32.IsVista())
			{
				using (StringFormat Format = new StringFormat())
				{
					if (AutoEllipsis)
						Format.Trimming = StringTrimming.EllipsisCharacter;

					// ContentAlignment is split into a column (Near, Center or Far) and then a
					// row.
					if (TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.BottomLeft)
						Format.Alignment = StringAlignment.Near;
					else if (TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.BottomCenter)
						Format.Alignment = StringAlignment.Center;
					else if (TextAlign == ContentAlignment.TopRight || TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.BottomRight)
						Format.Alignment = StringAlignment.Far;

					if (TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.TopRight)
						Format.LineAlignment = StringAlignment.Near;
					else if (TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.MiddleRight)
						Format.LineAlignment = StringAlignment.Center;
					else if (TextAlign == ContentAlignment.BottomLeft || TextAlign == ContentAlignment.BottomCenter || TextAlign == ContentAlignment.BottomRight)
						Format.LineAlignment = StringAlignment.Far;

					using (SolidBrush brush = new SolidBrush(TextColor))
						g.DrawString(Text, Font, brush, Bounds, Format);
				}
			}
			else
			{
				// Uses the same alignment mapping, expressed as TextFormatFlags.
				TextFormatFlags flags = TextFormatFlags.Default;
				if (AutoEllipsis)
					flags |= TextFormatFlags.EndEllipsis;
				if (TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.BottomLeft)
					flags |= TextFormatFlags.Left;
				else if (TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.BottomCenter)
					flags |= TextFormatFlags.HorizontalCenter;
				else if (TextAlign == ContentAlignment.TopRight || TextAlign == ContentAlignment.MiddleRight || TextAlign == ContentAlignment.BottomRight)
					flags |= TextFormatFlags.Right;

				if (TextAlign == ContentAlignment.TopLeft || TextAlign == ContentAlignment.TopCenter || TextAlign == ContentAlignment.TopRight)
					flags |= TextFormatFlags.Top;
				else if (TextAlign == ContentAlignment.MiddleLeft || TextAlign == ContentAlignment.MiddleCenter || TextAlign == ContentAlignment.MiddleRight)
					flags |= TextFormatFlags.VerticalCenter;
				else if (TextAlign == ContentAlignment.BottomLeft || TextAlign == ContentAlignment.BottomCenter || TextAlign == ContentAlignment.BottomRight)
					flags |= TextFormatFlags.Bottom;

				// With ShadowText true on this path, the shadowed call runs, using fixed
				// near-white text and a black shadow rather than TextColor.
				if(ShadowText && Win32.IsVista())
					DrawShadowText(g, Text, Font, Bounds, Color.FromArgb(252, 252, 252), Color.Black, Color.Black, flags);
				else if(Win32.IsVista())
					DWM.DrawTextOnGlass(g, Text, Font, Bounds, TextColor, 2, 1, flags);
				else
					TextRenderer.DrawText(g, Text, Font, Bounds, TextColor, flags);
			}
		}
		/// <summary>
		/// Rectangle is a struct, so Offset changes only the local copy that is returned.
		/// </summary>
		static Rectangle OffsetRect(Rectangle rect, int x, int y)
		{
			rect.Offset(x, y);
			return rect;
		}
		/// <summary>
		/// Two shadow copies at alpha 102, offset 2 and 1 pixels down and right, are drawn before
		/// the full-alpha text at the original position, so the text ends up on top.
		/// </summary>
		private static void DrawShadowText(Graphics g, string Text, Font Font, Rectangle Bounds, Color ColorText, Color ColorOutline, Color ColorShadow, TextFormatFlags Flags)
		{
			DWM.DrawTextOnGlass(g, Text, Font, OffsetRect(Bounds, 2, 2), Color.FromArgb(102, ColorShadow), Flags);
			DWM.DrawTextOnGlass(g, Text, Font, OffsetRect(Bounds, 1, 1), Color.FromArgb(102, ColorShadow), Flags);
			DWM.DrawTextOnGlass(g, Text, Font, OffsetRect(Bounds, 0, 0), Color.FromArgb(255, ColorText), Flags);
		}
		#endregion
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Control BaseForm
		{
			get
			{
				// Walks Parent links to the topmost control; a control with no parent returns
				// itself.
				Control Parent = this;
				while (Parent.Parent != null)
					Parent = Parent.Parent;
				return Parent;
			}
		}
		public System.Drawing.Rectangle BoundsRelative(Control control)
		{
			if (control == null)
				control = this.BaseForm;
			if (control == null)
				return this.ClientRectangle;
			// Maps this control's client origin through screen coordinates into the target's
			// client coordinates. At screen (300, 200), against a target whose client origin is at
			// screen (250, 150), the result sits at (50, 50) with this control's size.
			return new Rectangle(control.PointToClient(this.PointToScreen(new Point(0, 0))), this.Size);
		}
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		public Point OriginForm
		{
			get
			{
				return BoundsRelative(this.BaseForm).Location;
			}
		}
		public override void Refresh()
		{
			// Refresh is redirected to ReRender, so the base class's invalidate-and-update is not
			// run.
			ReRender();
		}
		public void ReRender()
		{
			// The redraw request goes to the owning form only if that form is a RenderedLayer;
			// otherwise ReRender does nothing.
			var p = ParentLayer;
			if (p == null)
				return;
			p.Invalidate2(this);
		}
		public RenderedLayer ParentLayer
		{get{
			if (this.ParentForm == null || !(this.ParentForm is RenderedLayer))
				return null;
			return (RenderedLayer)this.ParentForm;
			}
		}
		protected override void WndProc(ref Message m)
		{
			//catch all mouse messages in non-designer mode when PassThroughMouseMessages is enabled.
			if (DesignerHelper.IsInDesigner)
			{
				base.WndProc(ref m);
				return;
			}
			if (m.Msg == Win32.Messages.WM_NCHITTEST && this.PassThroughMouseMessages)
			{
				// -1 is HTTRANSPARENT, so Windows sends the mouse message to the window beneath
				// within the same thread instead of to this control.
				m.Result = (System.IntPtr)(-1);
			}
			else
				base.WndProc(ref m);
		}
		private const int WS_EX_TRANSPARENT = 0x20;
		private const int WS_EX_CONTROLPARENT = 0x10000;
		protected override System.Windows.Forms.CreateParams CreateParams
		{
			get
			{
				System.Windows.Forms.CreateParams Params = base.CreateParams;
				// These extended styles are applied only outside the designer; WS_EX_CONTROLPARENT
				// lets keyboard tab navigation enter child controls.
				if (!DesignerHelper.IsInDesigner)
					Params.ExStyle |= WS_EX_TRANSPARENT | WS_EX_CONTROLPARENT;
				return Params;
			}
		}
		/// <summary>
		/// Edits a copy of the primary margin in a modal SkinEditor, writes the result to the
		/// skin's margin XML path however the dialog closes, then bumps the global version so every
		/// SkinControl reloads on its next SkinSet read.
		/// </summary>
		public void DoSkinPaddingUIEditor()
		{
			if(this.Skin == "")
				return;
			if(this.SkinSet == null)
				return;
			SkinPadding NewPadding = new SkinPadding(SkinSet.Primary.Margin);
			using (SkinEditor editor = new SkinEditor(NewPadding))
				editor.ShowDialog();
			ObjectSerializer.Serialize(NewPadding.ToPadding(), SkinSet.MarginXMLPath);
			NeedReloadReference_Global++;
		}
		/// <summary>
		/// Follows the same flow as DoSkinPaddingUIEditor, for the outer margin.
		/// </summary>
		public void DoSkinOutterPaddingUIEditor()
		{
			if (this.Skin == "")
				return;
			if (this.SkinSet == null)
				return;
			SkinPadding NewPadding = new SkinPadding(SkinSet.Primary.OutterMargin);
			using (SkinEditor editor = new SkinEditor(NewPadding))
				editor.ShowDialog();
			ObjectSerializer.Serialize(NewPadding.ToPadding(), SkinSet.MarginOutterXMLPath);
			NeedReloadReference_Global++;
		}
		public void DoOpenSkinFolder()
		{
			// Passes the skin folder path to Process.Start.
			System.Diagnostics.Process.Start(Skinning.Skinning.SkinFolder);
		}
		#region Specific control drawing
		/// <summary>
		/// Whether or not to clip the drawing of the child controls to this control's bounds (slightly faster to disable).
		/// </summary>
		[System.ComponentModel.Category("Appearance - Advanced")]
		[DefaultValue(false)]
		[System.ComponentModel.Description("If 'True', at the expense of additional drawing processing, the drawing of children of this control will be clipped to the bounds of this control")]
		public bool ClipChildren
		{
			get
			{
				return _ClipChildren;
			}
			set
			{
				if (_ClipChildren == value)
					return;
				_ClipChildren = value;
				if (DesignerHelper.IsInDesigner)
					this.ReRender();
			}
		}
		private bool _ClipChildren = false;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Bindable(true)]
		[EditorBrowsable(EditorBrowsableState.Always)]
		public override string Text
		{
			get
			{
				return base.Text;
			}
			set
			{
				if (base.Text == value)
					return;
				base.Text = value;
				// The size is updated before the redraw is requested, so the new text is drawn in
				// the new bounds.
				DoAutosize();
				ReRender();
			}
		}
		[System.ComponentModel.Category("Appearance")]
		public virtual ContentAlignment TextAlign
		{
			get { return _TextAlign; }
			set
			{
				if (_TextAlign == value)
					return;
				_TextAlign = value;
				ReRender();
			}
		}
		[System.ComponentModel.Category("Appearance")]
		[DefaultValue(true)]
		public bool AutoEllipsis
		{
			get
			{
				return _AutoEllipsis;
			}
			set
			{
				if (_AutoEllipsis == value)
					return;
				_AutoEllipsis = value;
				ReRender();
			}
		}
		[DefaultValue(false)]
		[System.ComponentModel.Category("Appearance")]
		public bool UseCompatibleTextRendering
		{
			get
			{
				return _UseCompatibleTextRendering;
			}
			set
			{
				if (_UseCompatibleTextRendering == value)
					return;
				_UseCompatibleTextRendering = value;
				// Autosizing re-runs because this flag is passed to text measurement.
				DoAutosize();
				if(DesignerHelper.IsInDesigner)
					ReRender();
			}
		}
		private ContentAlignment _TextAlign = ContentAlignment.TopLeft;
		private bool _AutoEllipsis = true;
		private bool _UseCompatibleTextRendering = false;
		#endregion
		/// <summary>
		/// A public, mutable static list of standard control types, shared by all instances.
		/// </summary>
		public static List<Type> SkinnableTypes = new List<Type>(new Type[] {
			typeof(Label),
			typeof(System.Windows.Forms.PictureBox),
			typeof(System.Windows.Forms.Panel),
			typeof(System.Windows.Forms.UserControl),
			typeof(System.Windows.Forms.TableLayoutPanel),
			typeof(System.Windows.Forms.FlowLayoutPanel),
			typeof(SplitContainer),typeof(SplitterPanel)
		});
		/// <summary>
		/// A single timer instance, exposed as MainTimer, is shared by the fade animations of every
		/// SkinControl.
		/// </summary>
		private static AnimationTimer _MainTimer = new AnimationTimer(10);
		public static uint NeedReloadReference_Global = 1;
		/// <summary>
		/// This field is declared after the instance initializer that reads it, but static fields
		/// are initialized before any instance is constructed.
		/// </summary>
		private static SolidBrush _TransparentSolidBrush = new SolidBrush(Color.Transparent);
	}
}
