/*
 * Checks the skin, rendered-layer, bitmap and helper code through xUnit facts. The skin facts put
 * images in a temporary folder through TempSkins and read them back through the static
 * SkinFactory. The factory keeps its index until ReloadSkin is called, so facts that change files
 * must reload before they check. The control and layer facts show real forms and use Ui.Wait and
 * Ui.Pump to let timers and deferred renders run before they assert. The bitmap and utility facts
 * compare pixel layout, blending and helper results with worked numbers.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalmetro.Common.Helpers;
using Jalmetro.Common.RenderPanels;
using Jalmetro.Common.RenderPanels.Skinning;
using Jalmetro.Common.RenderPanels.Utils;
using Xunit;

namespace Tests
{
	public class SkinIndexTests
	{
		[Fact]
		public void IndexTrimsStateSuffixesAndFactoryLooksUpIgnoringCase()
		{
			using (TempSkins skins = new TempSkins())
			{
				skins.Add("Button.png", Color.Red);
				skins.Add("Button_m.png", Color.Green);
				skins.Add("Button_sp.png", Color.Blue);
				skins.Add("Tile_d.png", Color.Gray);
				// Four files give two names. The _m, _sp and _d suffixes mark state images of one
				// skin, so Button_m and Button_sp fold into Button, and Tile_d alone still yields
				// Tile.
				Assert.Equal(new[] { "Button", "Tile" }, SkinFactory.AllNames.ToArray());

				// The lookup by BUTTON finds the Button skin, so names are compared without regard
				// to case. The asserted 30 by 20 is the size of an image added without a size.
				SkinStyle button = SkinFactory.GetSkin("BUTTON");
				Assert.Equal(new Size(30, 20), button.Primary.Size);
				// Indexing by a state returns the image chosen for it, and Type tells which
				// state's image that really is.
				Assert.Equal(SkinStyle.StateID.DefaultMouseover, button[SkinStyle.StateID.DefaultMouseover].Type);
				// States without an image fall back: pressed to mouseover, selected to default.
				Assert.Equal(SkinStyle.StateID.DefaultMouseover, button[SkinStyle.StateID.DefaultPressed].Type);
				Assert.Equal(SkinStyle.StateID.Default, button[SkinStyle.StateID.DefaultSelected].Type);
				// DefaultSelectedPressed reports itself, so the _sp file is the image for that
				// state.
				Assert.Equal(SkinStyle.StateID.DefaultSelectedPressed, button[SkinStyle.StateID.DefaultSelectedPressed].Type);

				// Unknown and null names both give an empty skin instead of throwing; its primary
				// image is 0 by 0.
				Assert.Equal(new Size(0, 0), SkinFactory.GetSkin("missing").Primary.Size);
				Assert.Equal(new Size(0, 0), SkinFactory.GetSkin(null).Primary.Size);

				// The index is cached: a file added after it was built stays unseen until
				// ReloadSkin rebuilds it.
				skins.Add("Later.png", Color.Red);
				Assert.DoesNotContain("Later", SkinFactory.AllNames);
				SkinFactory.ReloadSkin();
				Assert.Contains("Later", SkinFactory.AllNames);

				// A missing folder: after its message box, the fallbacks.
				Skinning.SkinFolder = Path.Combine(skins.Folder, "missing");
				SkinFactory.ReloadSkin();
				// The box shows up only when AllNames is read after the reload, so the timer
				// starts first. It ticks inside the box's own modal loop and closes the first
				// modal form, which keeps the test from blocking.
				Timer answer = new Timer() { Interval = 100 };
				answer.Tick += delegate { foreach (Form box in Application.OpenForms) if (box.Modal) { box.Close(); break; } };
				answer.Start();
				// With no folder the index holds the single placeholder name (Empty).
				Assert.Equal(new[] { "(Empty)" }, SkinFactory.AllNames.ToArray());
				answer.Stop();
				Assert.Equal(new Size(0, 0), SkinFactory.GetSkin("Button").Primary.Size);
			}
		}

		[Fact]
		public void MarginFilesGiveTheBitmapsTheirMargins()
		{
			using (TempSkins skins = new TempSkins())
			{
				skins.Add("Frame.png", Color.Red);
				SkinStyle frame = SkinFactory.GetSkin("Frame");
				Assert.Equal(new Padding(0), frame.Primary.Margin);
				// The margin files are written at the paths the skin itself reports. The bitmap
				// takes Margin and OutterMargin from them only after ReloadSkin.
				Jalmetro.Common.RenderPanels.Skinning.Utils.ObjectSerializer.Serialize(new Padding(1, 2, 3, 4), frame.MarginXMLPath);
				Jalmetro.Common.RenderPanels.Skinning.Utils.ObjectSerializer.Serialize(new Padding(5, 6, 7, 8), frame.MarginOutterXMLPath);
				SkinFactory.ReloadSkin();
				SkinBitmap reloaded = SkinFactory.GetSkin("Frame").Primary;
				Assert.Equal(new Padding(1, 2, 3, 4), reloaded.Margin);
				Assert.Equal(new Padding(5, 6, 7, 8), reloaded.OutterMargin);
			}
		}

		[Fact]
		public void NineSliceKeepsCornersAndGrowsByTheOuterMargin()
		{
			using (TempSkins skins = new TempSkins())
			{
				// A 10x10 image: red, with a blue 3 pixel wide left edge.
				using (Bitmap b = new Bitmap(10, 10))
				{
					using (Graphics g = Graphics.FromImage(b))
					{
						g.Clear(Color.Red);
						g.FillRectangle(Brushes.Blue, 0, 0, 3, 10);
					}
					b.Save(Path.Combine(skins.Folder, "Edge.png"));
				}
				// These file names sit beside Edge.png: a 3 pixel margin on every side, and 2
				// pixels of outer margin on the left only.
				Jalmetro.Common.RenderPanels.Skinning.Utils.ObjectSerializer.Serialize(new Padding(3), Path.Combine(skins.Folder, "Edge.margin.xml"));
				Jalmetro.Common.RenderPanels.Skinning.Utils.ObjectSerializer.Serialize(new Padding(2, 0, 0, 0), Path.Combine(skins.Folder, "Edge.outtermargin.xml"));
				SkinBitmap edge = SkinFactory.GetSkin("Edge").Primary;
				using (Bitmap target = new Bitmap(60, 20))
				{
					using (Graphics g = Graphics.FromImage(target))
						edge.Draw(g, new Rectangle(10, 0, 40, 20), 255, true);
					// The top left corner keeps its 3 pixels, starting 2 pixels left of the
					// rectangle; the centre is skipped when asked.
					Assert.Equal(0, target.GetPixel(7, 1).A);
					// The rectangle starts at x 10 and the outer margin is 2, so drawing begins at
					// x 8. Pixel 7 stays empty, and pixels 8 to 10 take the blue 3 pixel corner
					// column.
					Assert.Equal(Color.Blue.ToArgb(), target.GetPixel(8, 1).ToArgb());
					Assert.Equal(Color.Blue.ToArgb(), target.GetPixel(10, 1).ToArgb());
					// (30, 10) lies in the centre slice, which the first Draw call leaves empty.
					Assert.Equal(0, target.GetPixel(30, 10).A);
					using (Graphics g = Graphics.FromImage(target))
						edge.Draw(g, new Rectangle(10, 0, 40, 20), 255, false);
					// Drawing again with false fills the centre from the red middle of the image.
					Assert.Equal(Color.Red.ToArgb(), target.GetPixel(30, 10).ToArgb());
				}
			}
		}
	}

	public class SkinControlTests
	{
		/// <summary>
		/// Probe exposes the protected mouse handlers so events can be fed without the real
		/// pointer. Each event lands at (1, 1) inside the control.
		/// </summary>
		class Probe : SkinControl
		{
			public void MoveOver() { OnMouseMove(new MouseEventArgs(MouseButtons.None, 0, 1, 1, 0)); }
			public void Down() { OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)); }
			public void Up() { OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, 1, 1, 0)); }
			public void LeaveOver() { OnMouseLeave(EventArgs.Empty); }
		}

		[Fact]
		public void MouseAndSelectionGiveTheState()
		{
			using (TempSkins skins = new TempSkins())
			using (Form form = new Form() { StartPosition = FormStartPosition.Manual, Location = new Point(100, 100) })
			{
				skins.Add("Btn.png", Color.Red);
				skins.Add("Btn_m.png", Color.Green);
				Probe probe = new Probe() { Skin = "Btn", Size = new Size(50, 30) };
				form.Controls.Add(probe);
				form.Show();
				// Waiting lets the form show and settle before state changes are counted.
				Ui.Wait(100);
				int changes = 0;
				probe.StateChanged += delegate { changes++; };

				probe.MoveOver();
				Assert.Equal(SkinStyle.StateID.DefaultMouseover, probe.CurrentState);
				probe.Down();
				// Once the button is down, a move keeps the pressed state rather than going back
				// to mouseover.
				probe.MoveOver();
				Assert.Equal(SkinStyle.StateID.DefaultPressed, probe.CurrentState);
				// Selecting while pressed joins both into DefaultSelectedPressed.
				probe.Selected = true;
				Assert.Equal(SkinStyle.StateID.DefaultSelectedPressed, probe.CurrentState);
				// Up decides by the real cursor position. Released inside, the control goes to a
				// mouseover state. Released at (0, 0), outside the form placed at (100, 100), it
				// goes to plain selected.
				Cursor.Position = probe.PointToScreen(new Point(5, 5));
				probe.Up();
				Assert.Equal(SkinStyle.StateID.DefaultSelectedMouseover, probe.CurrentState);
				probe.LeaveOver();
				Assert.Equal(SkinStyle.StateID.DefaultSelected, probe.CurrentState);
				probe.Down();
				Cursor.Position = new Point(0, 0);
				probe.Up();
				Assert.Equal(SkinStyle.StateID.DefaultSelected, probe.CurrentState);
				probe.Selected = false;
				probe.Enabled = false;
				Assert.Equal(SkinStyle.StateID.DefaultDisabled, probe.CurrentState);
				// Traced: mouseover, pressed, selected pressed, selected mouseover, selected,
				// selected pressed, selected, default, disabled. The second MoveOver changes
				// nothing, so there are 9 changes.
				Assert.Equal(9, changes);

				// Fading: the mouseover image fades out to nothing as the fades end at once.
				probe.Enabled = true;
				probe.FadeBetweenStates = true;
				probe.MoveOver();
				probe.LeaveOver();
				// No assertion follows; the fade path only has to run to its end without throwing.
				probe.ForceEndFade();
			}
		}

		[Fact]
		public void AutosizeFollowsSkinOrText()
		{
			using (TempSkins skins = new TempSkins())
			{
				skins.Add("Wide.png", Color.Red, 70, 25);
				SkinControl control = new SkinControl() { Skin = "Wide" };
				// Turning AutoSizeToSkin on sizes the control to the primary image, 70 by 25.
				control.AutoSizeToSkin = true;
				Assert.Equal(new Size(70, 25), control.Size);

				control.Padding = new Padding(4);
				control.Text = "Hello";
				control.AutoSizeToText = SkinControl.AutoSizeToTextMode.Width;
				Size text;
				using (Graphics g = control.CreateGraphics())
					text = Size.Ceiling(g.MeasureString("Hello", control.Font));
				// Width mode sets the width to the measured text plus left and right padding (4 +
				// 4) and keeps the skin height of 25. Both also sets the height to the text height
				// plus 8.
				Assert.Equal(new Size(text.Width + 8, 25), control.Size);
				control.AutoSizeToText = SkinControl.AutoSizeToTextMode.Both;
				Assert.Equal(new Size(text.Width + 8, text.Height + 8), control.Size);
			}
		}

		[Fact]
		public void OpacityUseMultipliesSkinControlParents()
		{
			SkinControl outer = new SkinControl() { Opacity = 0.5 };
			Panel between = new Panel();
			SkinControl inner = new SkinControl() { Opacity = 0.8 };
			outer.Controls.Add(between);
			between.Controls.Add(inner);
			// The effective opacity multiplies the control's own value by each SkinControl
			// ancestor's and passes over the plain Panel: 0.8 × 0.5 = 0.4.
			inner.UpdateRootOpacity();
			Assert.Equal(0.4, inner.OpacityUse, 6);
		}
	}

	public class RenderedLayerTests
	{
		/// <summary>
		/// Builds a white 100 by 80 layer at (200, 150) holding a red 30 by 10 panel at (10, 20).
		/// The caller owns and disposes the layer.
		/// </summary>
		static RenderedLayer Layer(out Panel child)
		{
			RenderedLayer layer = new RenderedLayer() { BackColor = Color.White, Size = new Size(100, 80), Location = new Point(200, 150) };
			child = new Panel() { BackColor = Color.Red, Bounds = new Rectangle(10, 20, 30, 10) };
			layer.Controls.Add(child);
			return layer;
		}

		[Fact]
		public void RenderDrawsChildrenAtTheirPlace()
		{
			using (TempSkins skins = new TempSkins())
			{
				skins.Add("Blue.png", Color.Blue);
				Panel child;
				using (RenderedLayer layer = Layer(out child))
				{
					SkinControl skinned = new SkinControl() { Skin = "Blue", Bounds = new Rectangle(5, 5, 10, 10) };
					child.Controls.Add(skinned);
					layer.Render();
					Bitmap bitmap = layer.LayerBitmap.Bitmap;
					// Pixels are in layer coordinates. (5, 5) lies outside the panel and (12, 22)
					// inside it. (17, 27) is inside the skinned control, whose corner is at 10 + 5
					// and 20 + 5.
					Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(5, 5).ToArgb());
					Assert.Equal(Color.Red.ToArgb(), bitmap.GetPixel(12, 22).ToArgb());
					Assert.Equal(Color.Blue.ToArgb(), bitmap.GetPixel(17, 27).ToArgb());
				}
			}
		}

		[Fact]
		public void Invalidate2RendersLaterOnce()
		{
			Panel child;
			using (RenderedLayer layer = Layer(out child))
			{
				// Reading Handle makes the layer's window exist before the deferred render is
				// asked for.
				IntPtr handle = layer.Handle;
				layer.Render();
				Bitmap32 first = layer.LayerBitmap;
				child.BackColor = Color.Green;
				layer.Invalidate2();
				layer.Invalidate2(child);
				// Invalidate2 defers its work: the bitmap object is the same right after the
				// calls, and pumping messages later replaces it.
				Assert.Same(first, layer.LayerBitmap);
				Assert.True(Ui.Pump(() => layer.LayerBitmap != first));
				Bitmap32 second = layer.LayerBitmap;
				Assert.Equal(Color.Green.ToArgb(), second.Bitmap.GetPixel(12, 22).ToArgb());
				// The two requests lead to a single render, because the second bitmap is still in
				// place after more waiting.
				Ui.Wait(50);
				Assert.Same(second, layer.LayerBitmap);
			}
		}

		[Fact]
		public void FadeInShowsAndFadeOutCloses()
		{
			Panel child;
			RenderedLayer layer = Layer(out child);
			bool shown = false, closed = false;
			// FadeIn shows the layer at once and runs the callback only at the end of the fade. By
			// then opacity is 1, FadeInAmount is 0 and the layer is back at its set location.
			layer.FadeIn(() => shown = true);
			Assert.True(layer.Visible);
			Assert.True(layer.FadingInProgess);
			Assert.True(Ui.Pump(() => shown));
			Assert.Equal(1.0, layer.OpacityReal);
			Assert.Equal(0, layer.FadeInAmount);
			Assert.Equal(new Point(200, 150), layer.Location);
			Assert.False(layer.FadingInProgess);

			// The layer sits outside a using block because FadeOutAndClose disposes it; by the
			// time the callback has run it is disposed.
			layer.FadeOutAndClose(() => closed = true);
			Assert.True(Ui.Pump(() => closed));
			Assert.True(layer.IsDisposed);
		}
	}

	public class BitmapTests
	{
		[Fact]
		public void DrawingThroughBitmapLandsInTheDib()
		{
			// A positive height gives a bottom-up DIB and a negative one gives a top-down DIB. A
			// row of 4 pixels takes 16 bytes.
			using (Bitmap32 bottomUp = new Bitmap32(4, 3, true))
			using (Bitmap32 topDown = new Bitmap32(4, -3, true))
			{
				bottomUp.Bitmap.SetPixel(1, 0, Color.Red);
				topDown.Bitmap.SetPixel(1, 0, Color.Red);
				// A bottom-up DIB keeps the top row last: row 0 starts at byte 2 * 16.
				Assert.Equal(unchecked((int)0xFFFF0000), Marshal.ReadInt32(bottomUp.Bits, 2 * 16 + 1 * 4));
				// Top-down keeps row 0 first, so pixel 1 is at byte 4. Read as a little-endian
				// int, the BGRA bytes give 0xFFFF0000, which is opaque red.
				Assert.Equal(unchecked((int)0xFFFF0000), Marshal.ReadInt32(topDown.Bits, 1 * 4));
			}
		}

		[Fact]
		public void BlendToClampsAlpha()
		{
			using (Bitmap32 source = new Bitmap32(2, 2, true))
			using (Bitmap32 target = new Bitmap32(2, 2, true))
			{
				using (Graphics g = Graphics.FromImage(source.Bitmap))
					g.Clear(Color.Red);
				using (Graphics g = Graphics.FromImage(target.Bitmap))
					g.Clear(Color.Blue);
				// An alpha of 300 is clamped to 255, so the red source fully covers the blue.
				source.BlendTo(target.GetHdc(), 0, 0, 2, 2, 0, 0, 1, 1, 300);
				Assert.Equal(Color.Red.ToArgb(), target.Bitmap.GetPixel(1, 1).ToArgb());

				using (Graphics g = Graphics.FromImage(target.Bitmap))
					g.Clear(Color.Blue);
				// At 0.5 half red and half blue mix, so each channel lands near 127 or 128; hence
				// the range.
				source.BlendTo(target.GetHdc(), 0, 0, 0.5);
				Color half = target.Bitmap.GetPixel(0, 0);
				Assert.InRange(half.R, 126, 129);
				Assert.InRange(half.B, 126, 129);
				target.ReleaseHdc();
			}
		}

		[Fact]
		public void ResetAlphaChannelMakesEveryPixelOpaque()
		{
			// Top-down and bottom-up (negative stride) DIBs alike.
			foreach (int height in new[] { -2, 2 })
				using (Bitmap32 b = new Bitmap32(3, height))
				{
					// ResetAlphaChannel sets the fourth byte of every 4-byte pixel to 255. A 3 by
					// 2 image gives the 6 pixels checked.
					b.ResetAlphaChannel();
					for (int i = 0; i < 6; i++)
						Assert.Equal(255, Marshal.ReadByte(b.Bits, i * 4 + 3));
				}
		}
	}

	public class GraphicsUtilsTests
	{
		[Fact]
		public void ResizesKeepOrSetTheShape()
		{
			using (Bitmap image = new Bitmap(800, 600))
			{
				// Scaling truncates: 800 × 0.333 = 266.4 gives 266, and 600 × 0.333 = 199.8 gives
				// 199.
				Assert.Equal(new Size(266, 199), GraphicsUtils.ResizeImage(image, 0.333).Size);
				Assert.Equal(new Size(10, 40), GraphicsUtils.ResizeImage(image, 10, 40).Size);
				// LongestEdge scales the larger side to 200 and keeps the 4:3 shape. Height sets
				// 60 and derives a width of 80.
				Assert.Equal(new Size(200, 150), GraphicsUtils.ResizeImage_LongestEdge(image, 200).Size);
				Assert.Equal(new Size(80, 60), GraphicsUtils.ResizeImage_Height(image, 60).Size);
				// A null image returns null rather than throwing.
				Assert.Null(GraphicsUtils.ResizeImage(null, 2.0));
			}
		}

		[Fact]
		public void DuplicateCopiesPixelsAndMayDisposeTheSource()
		{
			Bitmap image = new Bitmap(3, 3);
			image.SetPixel(1, 1, Color.Red);
			// Passing true disposes the source after the copy, so reading its Width then throws
			// ArgumentException.
			Bitmap copy = GraphicsUtils.DuplicateImage(image, true);
			Assert.Equal(Color.Red.ToArgb(), copy.GetPixel(1, 1).ToArgb());
			Assert.Throws<ArgumentException>(() => image.Width);
		}

		[Fact]
		public void RoundedPathsRoundOnlyTheAskedCorners()
		{
			Rectangle area = new Rectangle(0, 0, 41, 41);
			using (System.Drawing.Drawing2D.GraphicsPath round = GraphicsUtils.CreateRoundedRectanglePath(area, 10))
			using (System.Drawing.Drawing2D.GraphicsPath top = GraphicsUtils.CreateRoundedRectanglePath(area, 10, true, false))
			{
				// Radius 10 cuts away the corners, so (1, 1) and (1, 39) fall outside the fully
				// rounded path. The path rounded only at the top keeps its bottom-left corner
				// square.
				Assert.False(round.IsVisible(1, 1));
				Assert.False(round.IsVisible(1, 39));
				Assert.False(top.IsVisible(1, 1));
				Assert.True(top.IsVisible(1, 39));
				Assert.True(round.IsVisible(20, 20));
			}
		}

		[Fact]
		public void AlphaMatrixIsNullAtFullAlpha()
		{
			// At full alpha 255 no colour matrix is needed, so null comes back.
			Assert.Null(GraphicsUtils.GetAlphaMatrix(255));
			Assert.NotNull(GraphicsUtils.GetAlphaMatrix(128));
		}
	}

	public class UtilsTests
	{
		[Fact]
		public void IniValuesReadBackThroughTheStandIn()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ini");
			try
			{
				// A second write to the same key replaces its value, and section and key lookups
				// ignore case.
				Utils.WritePrivateProfileString("Main", "Size", "48", file);
				Utils.WritePrivateProfileString("Main", "Name", "Dock", file);
				Utils.WritePrivateProfileString("Main", "Size", "64", file);
				Assert.Equal("64", Utils.GetPrivateProfileString("main", "size", "", file));
				Assert.Equal(64, Utils.GetPrivateProfileInt("Main", "Size", 0, file));
				Assert.Equal("Dock", Utils.GetPrivateProfileString("Main", "Name", "", file));
				// A missing section or key returns the default passed in, for strings and ints
				// alike.
				Assert.Equal("none", Utils.GetPrivateProfileString("Other", "Size", "none", file));
				Assert.Equal(7, Utils.GetPrivateProfileInt("Main", "Missing", 7, file));
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void TrimAndSnap()
		{
			// A string shorter than the limit is kept. One as long as the limit is cut so that
			// text plus three dots fits: abcdef at 6 becomes abc.... With a limit of 1, only the
			// dots remain.
			Assert.Equal("abc...", Utils.TrimStringWithElipsis("abcdef", 6));
			Assert.Equal("abcde", Utils.TrimStringWithElipsis("abcde", 6));
			Assert.Equal("...", Utils.TrimStringWithElipsis("abcdef", 1));
			// A value snaps to the target when it is at most the distance away. 95 is 5 from 100
			// and snaps; 94 and 106 are 6 away and stay.
			Assert.Equal(100, Utils.SnapValue(95, 100, 5));
			Assert.Equal(94, Utils.SnapValue(94, 100, 5));
			Assert.Equal(106, Utils.SnapValue(106, 100, 5));
		}

		public class Part
		{
			public int Size { get; set; }
			public string Name { get; set; }
			public int[] Values { get; set; }
			public Part Inner { get; set; }
		}

		[Fact]
		public void CopyClassPublicPropertiesCopiesValuesAndInnerObjects()
		{
			Part from = new Part() { Size = 48, Name = "Dock", Values = new[] { 1, 2 }, Inner = new Part() { Size = 7 } };
			Part to = new Part();
			// Value, string and array properties come across, and the nested Part is copied into a
			// new object rather than shared.
			Utils.PropertyHelper.CopyClassPublicProperties(from, to);
			Assert.Equal(48, to.Size);
			Assert.Equal("Dock", to.Name);
			Assert.Equal(new[] { 1, 2 }, to.Values);
			Assert.NotSame(from.Inner, to.Inner);
			Assert.Equal(7, to.Inner.Size);
		}
	}
}
