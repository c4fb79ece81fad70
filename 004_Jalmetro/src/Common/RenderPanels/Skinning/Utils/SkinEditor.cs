/*
 * Shows a dialog with one number box per side, filled from the given SkinPadding. The OK click
 * copies the boxes back into that same object, so the caller reads the edited sides from the
 * instance it passed in.
 */
using System;
using System.Windows.Forms;

namespace Jalmetro.Common.RenderPanels.Skinning.Utils
{
	/// <summary>
	/// Dialog that edits the four sides of a SkinPadding; OK writes them back.
	/// </summary>
	public class SkinEditor : Form
	{
		SkinPadding EditedPadding;
		NumericUpDown[] Sides = new NumericUpDown[4];

		public SkinEditor(SkinPadding Padding)
		{
			EditedPadding = Padding;
			Text = "Skin margins";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new System.Drawing.Size(200, 150);
			string[] names = { "Left", "Top", "Right", "Bottom" };
			int[] values = { Padding.Left, Padding.Top, Padding.Right, Padding.Bottom };
			for (int i = 0; i < 4; i++)
			{
				Controls.Add(new Label() { Text = names[i], Left = 10, Top = 12 + i * 26, Width = 60 });
				// Maximum is set before Value because NumericUpDown rejects a Value above its
				// Maximum, which defaults to 100. A negative side starts at 0, the box's minimum.
				Sides[i] = new NumericUpDown() { Left = 80, Top = 10 + i * 26, Width = 100, Maximum = 1000, Value = Math.Max(0, values[i]) };
				Controls.Add(Sides[i]);
			}
			Button ok = new Button() { Text = "OK", Left = 105, Top = 118, DialogResult = DialogResult.OK };
			ok.Click += delegate
			{
				EditedPadding.Left = (int)Sides[0].Value;
				EditedPadding.Top = (int)Sides[1].Value;
				EditedPadding.Right = (int)Sides[2].Value;
				EditedPadding.Bottom = (int)Sides[3].Value;
			};
			Controls.Add(ok);
			AcceptButton = ok;
		}
	}
}
