/*
 * Presents two kinds of dock, Zoomer and the tabbed Cabinet, as objects whose properties read and
 * write one dock's settings through SettingsHelp, keyed by the inherited _DockID. Most accessors
 * pass their own MethodInfo, so the accessor's identity travels with each call. A few members only
 * compute display text or remapped codes from those raw settings. Zoomer's ghost mode keeps a
 * snapshot of four appearance settings in instance fields, so it must be switched off on the same
 * instance that switched it on to get the old values back. Cabinet fills its Tabs list when
 * constructed and again on each UpdateTabs call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using EdgesUI = ObjectDock.Dock.Edge;

namespace ODUI
{
    /// <summary>
    /// Settings wrapper for one zoom-style dock; apart from the ghost snapshot it keeps no state,
    /// so each raw getter calls SettingsHelp on every read.
    /// </summary>
    public class Zoomer : Dock
    {
        /// <summary>
        /// Snapshot that GhostEffect takes when ghost mode is switched on and uses to restore
        /// settings later. The fields live only in this instance and start at zero and false, so a
        /// fresh Zoomer for the same dock falls back to GhostEffect's defaults when ghost mode is
        /// switched off.
        /// </summary>
        int BkOpacityPriorToGhost = 0;
        bool BkBlurPriorToGhost = false;
        int ZoomOpaqueModePriorToGhost = 0;
        int IconTransparencyPriorToGhost = 0;
        /// <summary>
        /// Only forwards the handle to Dock; no setting is read until a property is used.
        /// </summary>
        public Zoomer(IntPtr DockID)
            : base(DockID)
        {
        }
        /// <summary>
        /// The accessor passes its own MethodInfo (get_IconSize or set_IconSize) with _DockID, so
        /// renaming the property changes what SettingsHelp receives; the same holds for every
        /// GetAuto, SetAuto and SetAutoPost member below. The getter unboxes the returned object,
        /// so a null throws NullReferenceException and a value of another type throws
        /// InvalidCastException.
        /// </summary>
        public int IconSize
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Read-only here; no setter is exposed.
        /// </summary>
        public int IconCount
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
        }

        public string IconSizeText
        {
            get
            {
                string NewValue = "";
                // IconSize is read once, so the band and the number in the text come from the same
                // read.
                int Value = IconSize;
                // Bands are half-open: under 32 Tiny, 32 to 47 Small, 48 to 95 Medium, 96 to 127
                // Large, 128 and up Extra Large. For example 64 gives "Medium (64) pixels tall";
                // zero or negative sizes land in Tiny.
                if (Value < 32)
                    NewValue = "Tiny (" + Value + ") pixels tall";
                else if (Value < 48)
                    NewValue = "Small (" + Value + ") pixels tall";
                else if (Value < 96)
                    NewValue = "Medium (" + Value + ") pixels tall";
                else if (Value < 128)
                    NewValue = "Large (" + Value + ") pixels tall";
                else
                    NewValue = "Extra Large (" + Value + ") pixels tall";
                return NewValue;
            }
        }

        /// <summary>
        /// GhostEffect sets this to 1 on entry, and again on exit when it has no snapshot to
        /// restore.
        /// </summary>
        public int ZoomOpaqueMode
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// GhostEffect treats the value 1 as ghost mode being on and writes 255 as its default on
        /// exit, so setting 1 here directly also makes GhostEffect read true.
        /// </summary>
        public int IconTransparency
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// The setter uses SetAutoPost rather than SetAuto; BackgroundObject builds its object from
        /// whatever this returns.
        /// </summary>
        public string Background
        {
            get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public Background BackgroundObject
        {
            // Builds a new Background from the current string on every access, so each read
            // reflects the latest setting and no instance is shared between reads.
            get { return new Background(Background); }
        }

        public bool BackgroundIsTile
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
        }

        public int BkColor
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool BkColorEnabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// GhostEffect takes a value above 1 as the sign that a snapshot is worth saving or
        /// restoring; it writes 0 in ghost mode and 255 as its default on exit.
        /// </summary>
        public int BkOpacity
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool BkProportional
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool BkTrueStretch
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Saved and cleared by GhostEffect; on exit without a snapshot it comes from
        /// BackgroundObject.UseBlurByDefault.
        /// </summary>
        public bool BkBlur
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int AccessMode
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string AccessModeText
        {
            get
            {
                string Reply = "Unknown";
                // Codes 1 to 5 each map to one label; 0, negatives and anything above 5 keep
                // "Unknown".
                int Value = AccessMode;
                if (Value == 1)
                    Reply = "Always on top";
                else if (Value == 2)
                    Reply = "Autohide";
                else if (Value == 3)
                    Reply = "Pinned to desktop";
                else if (Value == 4)
                    Reply = "Regular";
                else if (Value == 5)
                    Reply = "Always on top & autohide";
                return Reply;
            }
        }

        /// <summary>
        /// The setter here uses SetAuto, while Cabinet.AccessMAEnabled uses SetAutoPost.
        /// </summary>
        public bool AccessMAEnabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int AccessMASensitivity
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Raw code read by EffectName; the setter passes any int through without checking it
        /// against EffectsUI.
        /// </summary>
        public int Effect
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }
        /// <summary>
        /// Ghost mode is defined only by IconTransparency being 1; the setter writes several
        /// settings one call at a time, in the order shown.
        /// </summary>
        public bool GhostEffect
        {
            get { return IconTransparency == 1; }
            set
            {
                // Returning when the state already matches keeps a repeated request from re-saving
                // or re-restoring; turning ghost off while it is already off leaves the current
                // opacity alone instead of applying the snapshot.
                if (value == GhostEffect)
                    return;
                if (value)
                {
                    // The snapshot is taken only when background opacity is above 1, so a dock
                    // already at 0 or 1 keeps whatever was saved before (zeros on a fresh
                    // instance). Example: opacity 200 and icon transparency 180 are saved here
                    // before being overwritten.
                    if (BkOpacity > 1)
                    {
                        ZoomOpaqueModePriorToGhost = ZoomOpaqueMode;
                        BkBlurPriorToGhost = BkBlur;
                        BkOpacityPriorToGhost = BkOpacity;
                        IconTransparencyPriorToGhost = IconTransparency;
                    }
                    // Ghost values: icons at transparency 1, background opacity 0 and blur off.
                    IconTransparency = 1;
                    ZoomOpaqueMode = 1;
                    BkOpacity = 0;
                    BkBlur = false;
                }
                else
                {
                    // A saved opacity above 1 means a real snapshot exists; otherwise the else
                    // branch writes the defaults.
                    if (BkOpacityPriorToGhost > 1)
                    {
                        ZoomOpaqueMode = ZoomOpaqueModePriorToGhost;
                        BkBlur = BkBlurPriorToGhost;
                        BkOpacity = BkOpacityPriorToGhost;
                        // A saved icon transparency of 0 or 1 becomes 255, because restoring 1
                        // would read back as ghost mode still on. Continuing the example, 200 and
                        // 180 come back unchanged.
                        if (IconTransparencyPriorToGhost > 1)
                            IconTransparency = IconTransparencyPriorToGhost;
                        else
                            IconTransparency = 255;
                    }
                    else
                    {
                        // No snapshot: background and icons go fully opaque, and blur follows the
                        // current background's UseBlurByDefault.
                        ZoomOpaqueMode = 1;
                        BkBlur = BackgroundObject.UseBlurByDefault;
                        BkOpacity = 255;
                        IconTransparency = 255;
                    }
                }
            }
        }
        public string EffectName
        {
            get
            {
                string Reply = "No Effect";
                int Value = Effect;
                // Compares the raw Effect value with five EffectsUI members; any other value reads
                // as "No Effect".
                if (Value == (int)EffectsUI.ShellZoom)
                    Reply = "Zoom Effect";
                else if (Value == (int)EffectsUI.Rock)
                    Reply = "Rock Effect";
                else if (Value == (int)EffectsUI.Swing)
                    Reply = "Swing Effect";
                else if (Value == (int)EffectsUI.Glow)
                    Reply = "Glow Effect";
                else if (Value == (int)EffectsUI.Bubble)
                    Reply = "Bubble Effect";
                return Reply;
            }
        }

        public int EffectTweak1
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int EffectTweak2
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Holds an EdgesUI (ObjectDock.Dock.Edge) value as an int, not the 0 to 3 code that
        /// EdgeStandard exposes.
        /// </summary>
        public int Edge
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }
        public int EdgeStandard
        {
            get
            {
                // Maps Edge to Left 0, Top 1, Right 2, Bottom 3; an Edge equal to EdgesUI.Top
                // reads as 1. An Edge matching none of the four returns this initial
                // (int)EdgesUI.Bottom value as it is.
                int Return = (int)EdgesUI.Bottom;
                int Value = Edge;
                if (Value == (int)EdgesUI.Bottom)
                    Return = 3;
                else if (Value == (int)EdgesUI.Top)
                    Return = 1;
                else if (Value == (int)EdgesUI.Left)
                    Return = 0;
                else if (Value == (int)EdgesUI.Right)
                    Return = 2;

                return Return;
            }
            set
            {
                // Inverse of the getter. Values outside 0 to 3 change nothing, and the write goes
                // through the Edge property and so through SetAutoPost.
                if (value == 0)
                    Edge = (int)EdgesUI.Left;
                else if (value == 1)
                    Edge = (int)EdgesUI.Top;
                else if (value == 2)
                    Edge = (int)EdgesUI.Right;
                else if (value == 3)
                    Edge = (int)EdgesUI.Bottom;
            }
        }
        public string EdgeText
        {
            get
            {
                // Uses the same comparisons as EdgeStandard but yields the edge's name; an
                // unrecognized Edge gives an empty string.
                string Return = "";
                int Value = Edge;
                if (Value == (int)EdgesUI.Bottom)
                    Return = "Bottom";
                else if (Value == (int)EdgesUI.Top)
                    Return = "Top";
                else if (Value == (int)EdgesUI.Left)
                    Return = "Left";
                else if (Value == (int)EdgesUI.Right)
                    Return = "Right";

                return Return;
            }
        }
        public int EdgeAlign
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool EdgeReserved
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string EdgeMonitor
        {
            get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int EdgeOffset
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Unlike EdgeOffset, this setter uses SetAuto.
        /// </summary>
        public bool EdgeAutoOffset
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string RunningIndicator
        {
            get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int RunningIndicatorOffset
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Runs the dock action for this method through ExecutePostAuto; nothing is returned.
        /// </summary>
        public void ShowArrow()
        {
            SettingsHelp.ExecutePostAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public bool LockMouseToCenterItem
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int LockMouseToSpecificSpot
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public void ExecuteMenuCommand(int Command)
        {
            // Passes the method name "ExecuteMenuCommand" as a string, with the command number in
            // the integer slot, a zero handle and an empty string, so renaming the method changes
            // the message name.
            UIComm.CommunicatePost(MethodInfo.GetCurrentMethod().Name, _DockID, IntPtr.Zero, Command, "");
        }

        public void AddDocklet(string DockletPath)
        {
            // Uses the same channel as ExecuteMenuCommand, but the integer slot is 0 and the
            // docklet path goes in the string slot; the name sent is "AddDocklet".
            UIComm.CommunicatePost(MethodInfo.GetCurrentMethod().Name, _DockID, IntPtr.Zero, 0, DockletPath);
        }

        public bool SystemTray_Enabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }
        /// <summary>
        /// Unlike the neighbouring tray and taskbar setters, this one uses SetAuto.
        /// </summary>
        public int SystemTray_Mode
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int SystemTray_Position
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool Taskbar_Enabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool SpecialTaskbar_Enabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int Taskbar_Position
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool Taskbar_UseGrouping
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int Taskbar_MinimizedOnly
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool Taskbar_SnapshotsEnabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool Taskbar_UseMinimizeAnimations
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool Taskbar_AlwaysShowThumbnails
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string SystemTray_Filter
        {
            get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string SystemTray_FilterNames
        {
            get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Two Zoomers are equal when they wrap the same dock handle, however they were created;
        /// the ghost snapshot fields are not compared. The type check also rejects Cabinet, so a
        /// Zoomer never equals a Cabinet with the same handle.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is Zoomer))
                return false;

            Zoomer TheObject = (Zoomer)obj;
            return TheObject.DockID == DockID;
        }
    }
    /// <summary>
    /// Settings wrapper for a tabbed dock. Unlike Zoomer, its constructor queries the dock at once
    /// to load the tab list.
    /// </summary>
    public class Cabinet : Dock
    {
        /// <summary>
        /// Public, and replaced by a new list on each UpdateTabs, so a reference kept from before a
        /// refresh still holds the old Tab objects.
        /// </summary>
        public List<Tab> Tabs = new List<Tab>();
        public Cabinet(IntPtr DockID)
            : base(DockID)
        {
            // Runs once base(DockID) has completed, so Tabs is filled as soon as the object
            // exists.
            UpdateTabs();
        }
        public void UpdateTabs()
        {
            // The count is read once before the loop; a zero or negative count leaves Tabs empty.
            int Count = TabCount;
            Tabs = new List<Tab>();
            for (int Index = 0; Index < Count; Index++)
            {
                IntPtr TabID = GetTab(Index);
                // Zero handles are skipped, so Tabs can be shorter than TabCount and list
                // positions can differ from dock indices. With a count of 3 and index 1 returning
                // zero, Tabs holds two entries, for indices 0 and 2.
                if (TabID == IntPtr.Zero)
                    continue;
                // Each Tab gets both the owning dock handle and its own tab handle.
                Tab NewTab = new Tab(DockID, TabID);
                Tabs.Add(NewTab);
            }
        }
        public bool IsWebDock
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }
        // private
        private int TabCount
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
        }
        private IntPtr GetTab(int index)
        {
            // The index goes to GetAuto as an extra argument ahead of _DockID, and the result is
            // unboxed to IntPtr.
            return (IntPtr)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), index, _DockID);
        }

        /// <summary>
        /// NewTab and DoHotspotDialog use ExecuteAuto, and the other tab commands use
        /// ExecutePostAuto. None of them refreshes Tabs, so call UpdateTabs afterwards to see a new
        /// tab in the list.
        /// </summary>
        public void NewTab()
        {
            SettingsHelp.ExecuteAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public void NewTabTray()
        {
            SettingsHelp.ExecutePostAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public void NewTabTasks()
        {
            SettingsHelp.ExecutePostAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public void NewTabWeb()
        {
            SettingsHelp.ExecutePostAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public void NewTabFolder()
        {
            SettingsHelp.ExecutePostAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public void ChangeTabFont()
        {
            SettingsHelp.ExecutePostAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public void DoHotspotDialog()
        {
            SettingsHelp.ExecuteAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        public int TabSize
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int SelectedTabIndex
        {
            // Uses a longer GetAuto overload with the extra arguments 0, IntPtr.Zero and false.
            // Nothing ties this number to positions in Tabs, which can differ from dock indices
            // after UpdateTabs skips zero handles.
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), 0, _DockID, IntPtr.Zero, false); }
        }
        /// <summary>
        /// Unlike Zoomer.IconSize, the setter here goes through SetAutoPost.
        /// </summary>
        public int IconSize
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string IconSizeText
        {
            get
            {
                string NewValue = "";
                int Value = IconSize;
                // Same bands as Zoomer.IconSizeText; for example 40 gives "Small (40) pixels
                // tall".
                if (Value < 32)
                    NewValue = "Tiny (" + Value + ") pixels tall";
                else if (Value < 48)
                    NewValue = "Small (" + Value + ") pixels tall";
                else if (Value < 96)
                    NewValue = "Medium (" + Value + ") pixels tall";
                else if (Value < 128)
                    NewValue = "Large (" + Value + ") pixels tall";
                else
                    NewValue = "Extra Large (" + Value + ") pixels tall";
                return NewValue;
            }
        }

        public string Style
        {
            get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }
        public Background StyleObject
        {
            // Builds a Background from the Style string, a new object on every read.
            get { return new Background(Style); }
        }

        public bool ColorNonColored
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool BlurEnabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int AccessMode
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }
        public string AccessModeText
        {
            get
            {
                string Reply = "";

                // Edge is read only when the mode is AlwaysOnTop, because && stops evaluating once
                // the first test fails.
                int Value = AccessMode;
                // The AlwaysOnTop test that also checks Edge != -1 must stay ahead of the plain
                // AlwaysOnTop test. With Edge -1 the text is "Always on top"; with any other edge
                // it is "Tabs always on top". Unmatched modes give an empty string.
                if (Value == (int)CabAccessModesUI.Background)
                    Reply = "In the background";
                else if (Value == (int)CabAccessModesUI.AlwaysOnTop && Edge != -1)
                    Reply = "Tabs always on top";
                else if (Value == (int)CabAccessModesUI.AlwaysOnTop)
                    Reply = "Always on top";
                else if (Value == (int)CabAccessModesUI.Taskbar)
                    Reply = "Show in taskbar";
                else if (Value == (int)CabAccessModesUI.Tray)
                    Reply = "Show in tray";
                return Reply;
            }
        }

        public bool AccessMAEnabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int AccessMASensitivity
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool ReflectionEnabled
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int Effect
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAuto(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }
        public string EffectName
        {
            get
            {
                string Reply = "No Effect";
                int Value = Effect;
                // Only GrowEffect is recognized here; every other Effect value reads as "No
                // Effect".
                if (Value == (int)EffectsUI.GrowEffect)
                    Reply = "Grow Effect";
                return Reply;
            }
        }

        /// <summary>
        /// Unlike Zoomer.Edge, this value is compared with plain codes 0 to 3 and with -1, in
        /// AccessModeText and EdgeText.
        /// </summary>
        public int Edge
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int TabsAlign
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public int TabsPosition
        {
            get { return (int)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string EdgeText
        {
            get
            {
                // Edge 0 gives Left, 1 Top, 2 Right, 3 Bottom; -1 and any other value keep
                // "Floating".
                string Reply = "Floating";
                int Value = Edge;
                if (Value == 0)
                    Reply = "Left";
                else if (Value == 1)
                    Reply = "Top";
                else if (Value == 2)
                    Reply = "Right";
                else if (Value == 3)
                    Reply = "Bottom";
                return Reply;
            }
        }

        public bool Docked
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool EdgeReserved
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public bool EdgeReservedAutohide
        {
            get { return (bool)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        public string EdgeMonitor
        {
            get { return (string)SettingsHelp.GetAuto(MethodInfo.GetCurrentMethod(), _DockID); }
            set { SettingsHelp.SetAutoPost(MethodInfo.GetCurrentMethod(), _DockID, value); }
        }

        /// <summary>
        /// Same action name as Zoomer.ShowArrow, run for this cabinet's handle.
        /// </summary>
        public void ShowArrow()
        {
            SettingsHelp.ExecutePostAuto(MethodInfo.GetCurrentMethod(), _DockID);
        }

        /// <summary>
        /// Compares only dock handles and only between Cabinets; Tabs is not compared, so two
        /// instances with different tab snapshots of one dock are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is Cabinet))
                return false;

            Cabinet TheObject = (Cabinet)obj;
            return TheObject.DockID == DockID;
        }
    }
}
