using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels.Utils;

namespace Jalmetro.Common.RenderPanels.Skinning
{
	/// <summary>
	/// The image of one skin state, drawn nine-sliced: the corners keep their size, the edges and
	/// the centre stretch.
	/// </summary>
	public class SkinBitmap
	{
		Bitmap Image;

		public SkinBitmap(SkinStyle.StateID Type, Bitmap Image, Padding Margin, Padding OutterMargin)
		{
			this.Type = Type;
			this.Image = Image;
			this.Margin = Margin;
			this.OutterMargin = OutterMargin;
		}

		public SkinStyle.StateID Type { get; private set; }

		/// <summary>
		/// Region around the edge of the image that is not stretched.
		/// </summary>
		public Padding Margin { get; private set; }

		/// <summary>
		/// How far the image reaches outside the rectangle it is drawn in.
		/// </summary>
		public Padding OutterMargin { get; private set; }

		public Size Size
		{
			get { return Image == null ? new Size(0, 0) : Image.Size; }
		}

		Rectangle Outer(Rectangle Bounds)
		{
			return Rectangle.FromLTRB(Bounds.Left - OutterMargin.Left, Bounds.Top - OutterMargin.Top,
				Bounds.Right + OutterMargin.Right, Bounds.Bottom + OutterMargin.Bottom);
		}

		/// <summary>
		/// Draws the image into Bounds (grown by OutterMargin) at alpha 0-255, skipping the centre
		/// when OmitCenter is set.
		/// </summary>
		public void Draw(Graphics g, Rectangle Bounds, int alpha, bool OmitCenter)
		{
			if (Image == null || alpha <= 0)
				return;
			Rectangle d = Outer(Bounds);
			int[] sx = { 0, Margin.Left, Image.Width - Margin.Right, Image.Width };
			int[] sy = { 0, Margin.Top, Image.Height - Margin.Bottom, Image.Height };
			int[] dx = { d.Left, d.Left + Margin.Left, d.Right - Margin.Right, d.Right };
			int[] dy = { d.Top, d.Top + Margin.Top, d.Bottom - Margin.Bottom, d.Bottom };
			using (ImageAttributes attributes = GraphicsUtils.GetAlphaMatrix(Math.Min(alpha, 255)))
			{
				for (int row = 0; row < 3; row++)
					for (int col = 0; col < 3; col++)
					{
						if (OmitCenter && row == 1 && col == 1)
							continue;
						Rectangle dest = Rectangle.FromLTRB(dx[col], dy[row], dx[col + 1], dy[row + 1]);
						int sw = sx[col + 1] - sx[col], sh = sy[row + 1] - sy[row];
						if (dest.Width <= 0 || dest.Height <= 0 || sw <= 0 || sh <= 0)
							continue;
						g.DrawImage(Image, dest, sx[col], sy[row], sw, sh, GraphicsUnit.Pixel, attributes);
					}
			}
		}

		/// <summary>
		/// Fills the part inside the margins (the centre that Draw skips with OmitCenter).
		/// </summary>
		public void FillCenter(Graphics g, Rectangle Bounds, int alpha, SolidBrush Brush)
		{
			Rectangle d = Outer(Bounds);
			Rectangle center = Rectangle.FromLTRB(d.Left + Margin.Left, d.Top + Margin.Top, d.Right - Margin.Right, d.Bottom - Margin.Bottom);
			if (center.Width <= 0 || center.Height <= 0)
				return;
			int a = Brush.Color.A * Math.Max(0, Math.Min(alpha, 255)) / 255;
			using (SolidBrush b = new SolidBrush(Color.FromArgb(a, Brush.Color)))
				g.FillRectangle(b, center);
		}
	}
}
