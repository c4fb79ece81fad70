/*
 * Checks the settings pane and the Zoomer and Cabinet wrappers against a dock process that Desktop
 * starts before each fact and stops after it. xUnit builds a new instance for every fact, so the
 * constructor and Dispose bracket each one. Private controls are read by reflection through Field.
 * Anything the editor forwards to the dock is checked against the lines the dock prints, which
 * Printed polls for.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using ODUI;
using ODUI.Controls;
using ODUI.Panels;
using Xunit;

namespace Tests
{
	/// <summary>
	/// The settings editor's classes against the dock stand-in and its sample settings.
	/// </summary>
	public class SettingsEditorTests : IDisposable
	{
		public SettingsEditorTests()
		{
			Desktop.StartDock();
		}

		public void Dispose()
		{
			Desktop.StopDock();
		}

		/// <summary>
		/// Reads a private instance field by name. A misspelt name makes GetField return null and
		/// the call throw.
		/// </summary>
		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>
		/// The pane in a shown window, as Program shows it.
		/// </summary>
		static PaneSettings ShowPane(Form window)
		{
			// Filling and showing the window gives the pane a handle, which one of the dock
			// commands below carries.
			PaneSettings pane = new PaneSettings() { Dock = DockStyle.Fill };
			window.Controls.Add(pane);
			window.Show();
			return pane;
		}

		/// <summary>
		/// Pumps messages until the dock has printed the line, and fails with that line in the
		/// message.
		/// </summary>
		static void Printed(string text)
		{
			Assert.True(Ui.Pump(() => Desktop.DockPrinted(text)), "the dock did not print: " + text);
		}

		[Fact]
		public void PaneShowsAndStoresTheDockSettings()
		{
			using (Form window = new Form())
			{
				PaneSettings pane = ShowPane(window);
				Assert.True(Field<CheckBox2>(pane, "checkBox1").Checked);
				Assert.False(Field<CheckBox2>(pane, "checkBox2").Checked);
				Assert.False(Field<CheckBox2>(pane, "AeroPeekEnabled").Checked);
				Assert.True(Field<CheckBox2>(pane, "EnableIndicators").Checked);
				Assert.Equal("DejaVu Sans, 16px, Bold", Field<CustomLabel>(pane, "LabelFontLink").Text);
				CustomLabel effect = Field<CustomLabel>(pane, "AttnEffectLink");
				Assert.Equal("Shrink 'n Grow", effect.Text);

				// Setting Checked writes through to Settings at once, with no separate save step.
				Field<CheckBox2>(pane, "checkBox1").Checked = false;
				Field<CheckBox2>(pane, "checkBox2").Checked = true;
				Field<CheckBox2>(pane, "EnableIndicators").Checked = false;
				Assert.False(Settings.Current.LoadAtStart);
				Assert.True(Settings.Current.HideTaskbar);
				Assert.False(Settings.RunningIndicatorsEnabled);

				// The attention effect menu: choosing Bounce stores ANI_HOP.
				pane.GetType().GetMethod("AttnEffectLink_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(pane, new object[] { effect, EventArgs.Empty });
				ToolStripMenuItem bounce = ((System.Collections.Generic.List<WeakReference>)typeof(ToolStripManager).GetField("toolstrips", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null))
					.Select(w => w.Target as ToolStripDropDownMenu).Where(m => m != null && m.Visible)
					.SelectMany(m => m.Items.OfType<ToolStripMenuItem>()).First(i => i.Text == "Bounce");
				Assert.True(bounce.OwnerItem == null && ((ToolStripMenuItem)bounce.Owner.Items[3]).Checked);
				bounce.PerformClick();
				Assert.Equal((int)Animation.AttentionEffect.ANI_HOP, Settings.ActiveAnim);
				Assert.Equal("Bounce", effect.Text);

				Field<Button2>(pane, "button2").PerformClick();
				Field<Button2>(pane, "button3").PerformClick();
				Field<Button2>(pane, "button4").PerformClick();
				// All three commands go to dock 0, and only the performance dialog carries the
				// pane's handle.
				Printed("command PerfOptionsDlg dock=0 handle=" + pane.Handle.ToInt64());
				Printed("command TroubleshootingDlg dock=0");
				Printed("command MiscOptionsDlg dock=0");
			}
		}

		[Fact]
		public void UnknownAttentionEffectShowsGlow()
		{
			// An ActiveAnim value outside the known effects is shown as Glow.
			Settings.ActiveAnim = 99;
			using (PaneSettings pane = new PaneSettings())
				Assert.Equal("Glow", Field<CustomLabel>(pane, "AttnEffectLink").Text);
		}

		[Fact]
		public void AeroPeekUnpaidShowsTheUpsellAndStoresNothing()
		{
			using (Form window = new Form())
			{
				PaneSettings pane = ShowPane(window);
				string shown = null;
				// The box is modal, so the timer ticks inside its loop, saves the text and closes
				// it. The Checked setter returns only after the box is gone.
				Timer answer = new Timer() { Interval = 100 };
				answer.Tick += delegate
				{
					Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
					if (box == null)
						return;
					answer.Stop();
					shown = Field<string>(box, "msgbox_text");
					box.Close();
				};
				answer.Start();
				CheckBox2 peek = Field<CheckBox2>(pane, "AeroPeekEnabled");
				peek.Checked = true;
				answer.Stop();
				Assert.Equal("This feature is only available with ObjectDock Plus", shown);
				// The change is refused: the box is unchecked again and nothing is stored or sent.
				// The dock was still asked about the licence and answered 0.
				Assert.False(peek.Checked);
				Assert.False(Settings.Current.AeroPeekEnabled);
				Assert.False(Desktop.DockPrinted("set 0 AeroPeekEnabled"));
				Assert.True(Desktop.DockPrinted("licence: IsProVersion asked, answered 0"));
			}
		}

		[Fact]
		public void ZoomerForwardsItsSettings()
		{
			// Each size band has its own name: 20 tiny, 40 small, 96 large, 128 extra large.
			Zoomer bar = new Zoomer((IntPtr)1001);
			bar.IconSize = 96;
			Assert.Equal(96, bar.IconSize);
			Assert.Equal("Large (96) pixels tall", bar.IconSizeText);
			bar.IconSize = 20;
			Assert.Equal("Tiny (20) pixels tall", bar.IconSizeText);
			bar.IconSize = 40;
			Assert.Equal("Small (40) pixels tall", bar.IconSizeText);
			bar.IconSize = 128;
			Assert.Equal("Extra Large (128) pixels tall", bar.IconSizeText);
			bar.BkColor = 12345;
			bar.Background = "Metal";
			Assert.Equal(12345, bar.BkColor);
			Assert.Equal("Metal", bar.Background);
			bar.AccessMode = 2;
			Assert.Equal("Autohide", bar.AccessModeText);
			// An access mode outside the known values reads Unknown, and effect 0 reads No Effect.
			bar.AccessMode = 7;
			Assert.Equal("Unknown", bar.AccessModeText);
			bar.Effect = (int)EffectsUI.Glow;
			Assert.Equal("Glow Effect", bar.EffectName);
			bar.Effect = 0;
			Assert.Equal("No Effect", bar.EffectName);
		}

		[Fact]
		public void ZoomerEdgesConvertBothWays()
		{
			Zoomer bar = new Zoomer((IntPtr)1001);
			// EdgeStandard and Edge number the edges differently, and setting one converts to the
			// other. 1 becomes Top and 0 becomes Left, 7 reads back as 0, and an Edge of 9 has no
			// text.
			bar.EdgeStandard = 1;
			Assert.Equal((int)ObjectDock.Dock.Edge.Top, bar.Edge);
			Assert.Equal(1, bar.EdgeStandard);
			Assert.Equal("Top", bar.EdgeText);
			bar.EdgeStandard = 0;
			Assert.Equal((int)ObjectDock.Dock.Edge.Left, bar.Edge);
			Assert.Equal("Left", bar.EdgeText);
			bar.EdgeStandard = 7;
			Assert.Equal(0, bar.EdgeStandard);
			bar.Edge = 9;
			Assert.Equal("", bar.EdgeText);
		}

		[Fact]
		public void GhostEffectRestoresTheSavedLookOrTheDefaults()
		{
			Zoomer bar = new Zoomer((IntPtr)1001);
			// Turning ghost on sets opacity 0, zoom mode 1 and no blur. Turning it off on the same
			// Zoomer brings back its earlier 200, 0 and blur.
			bar.GhostEffect = true;
			Assert.True(bar.GhostEffect);
			Assert.Equal(0, bar.BkOpacity);
			Assert.Equal(1, bar.ZoomOpaqueMode);
			Assert.False(bar.BkBlur);
			bar.GhostEffect = false;
			Assert.Equal(200, bar.BkOpacity);
			Assert.Equal(0, bar.ZoomOpaqueMode);
			Assert.True(bar.BkBlur);
			Assert.Equal(255, bar.IconTransparency);

			bar.GhostEffect = true;
			bar.Background = "Plain";
			// On a new Zoomer, turning ghost off gives the defaults 255, 1 and no blur.
			Zoomer fresh = new Zoomer((IntPtr)1001);
			fresh.GhostEffect = false;
			Assert.False(fresh.GhostEffect);
			Assert.Equal(255, fresh.BkOpacity);
			Assert.Equal(1, fresh.ZoomOpaqueMode);
			Assert.False(fresh.BkBlur);
		}

		[Fact]
		public void ZoomerCommandsReachTheDockAndEqualityIsByDockId()
		{
			Zoomer bar = new Zoomer((IntPtr)1001);
			// Each call reaches the dock, which prints the command with its dock id, handle,
			// number and text.
			bar.ExecuteMenuCommand(42);
			bar.AddDocklet("/docklets/clock.docklet");
			bar.ShowArrow();
			Printed("command ExecuteMenuCommand dock=1001 handle=0 number=42");
			Printed("command AddDocklet dock=1001 handle=0 number=0 text=/docklets/clock.docklet");
			Printed("command ShowArrow dock=1001");
			// Equality needs the same dock id and the same type, so a Cabinet with id 1001 is not
			// equal.
			Assert.True(bar.Equals(new Zoomer((IntPtr)1001)));
			Assert.False(bar.Equals(new Zoomer((IntPtr)5)));
			Assert.False(bar.Equals(new Cabinet((IntPtr)1001)));
		}

		[Fact]
		public void CabinetListsItsTabsAndForwards()
		{
			Cabinet cabinet = new Cabinet((IntPtr)2002);
			// The dock reports tabs 3001 and 3003 for cabinet 2002, and each tab carries its
			// cabinet's id.
			Assert.Equal(new long[] { 3001, 3003 }, cabinet.Tabs.Select(t => t.TabID.ToInt64()).ToArray());
			Assert.True(cabinet.Tabs.All(t => t.DockID == (IntPtr)2002));
			Assert.Equal(0, cabinet.SelectedTabIndex);
			Assert.Equal("Tabs always on top", cabinet.AccessModeText);
			Assert.Equal("Bottom", cabinet.EdgeText);
			Assert.Equal("Grow Effect", cabinet.EffectName);
			// Edge -1 means floating, and that also changes the access mode text.
			cabinet.Edge = -1;
			Assert.Equal("Always on top", cabinet.AccessModeText);
			Assert.Equal("Floating", cabinet.EdgeText);
			cabinet.AccessMode = (int)CabAccessModesUI.Tray;
			Assert.Equal("Show in tray", cabinet.AccessModeText);
			cabinet.Effect = 1;
			Assert.Equal("No Effect", cabinet.EffectName);
			cabinet.NewTab();
			cabinet.NewTabTray();
			cabinet.NewTabTasks();
			cabinet.NewTabWeb();
			cabinet.NewTabFolder();
			// The space after NewTab keeps its match from being met by the longer NewTab commands.
			foreach (string command in new[] { "NewTab ", "NewTabTray", "NewTabTasks", "NewTabWeb", "NewTabFolder" })
				Printed("command " + command);
		}
	}
}
