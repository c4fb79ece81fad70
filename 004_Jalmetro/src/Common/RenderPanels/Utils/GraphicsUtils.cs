/*
 * Provides static GDI+ helpers for images and shapes that keep no state. Both duplicate methods
 * and the longest-edge and height helpers all compute a scale factor and pass it to the
 * factor-based resize. That resize draws the source into a new 32-bit ARGB bitmap with
 * high-quality interpolation. The rounded-rectangle draw and fill methods build their outline with
 * CreateRoundedRectanglePath and dispose the path once drawn. GetAlphaMatrix returns image
 * attributes that scale alpha, or null for full opacity.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

namespace Jalmetro.Common.RenderPanels.Utils
{
    public class GraphicsUtils
    {
        public static Bitmap DuplicateImage(Bitmap Image)
        {
            return GraphicsUtils.ResizeImage(Image, 1.0f);
        }

        /// <summary>
        /// Copies at factor 1.0 before optionally disposing the source, so the copy stays valid; a
        /// failure while disposing is swallowed and the copy is still returned.
        /// </summary>
        public static Bitmap DuplicateImage(Bitmap Image, bool DisposePreviousImage)
        {
            Bitmap DuplicatedImage = GraphicsUtils.ResizeImage(Image, 1.0f);
            try
            {
                if( Image != null && DisposePreviousImage )
                    Image.Dispose();
            }
            catch { }
            return DuplicatedImage;
        }
        /// <summary>
        /// Width and height are each multiplied by Factor and truncated toward zero: a 101x51 image
        /// at 0.5 gives 50x25. A factor small enough to make either side zero makes the Bitmap
        /// constructor throw.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap Image, double Factor)
        {
            if (Image == null)
                return null;

            int cxNewImage = (int)(Image.Width * Factor);
            int cyNewImage = (int)(Image.Height * Factor);

            Bitmap Dest = new Bitmap(cxNewImage, cyNewImage, PixelFormat.Format32bppArgb);
            // Callers own the returned bitmap.
            Graphics g = Graphics.FromImage(Dest);
            // High interpolation smooths the pixels when scaling; at factor 1.0 the draw is a
            // same-size copy.
            g.InterpolationMode = InterpolationMode.High;
            g.DrawImage(Image, new Rectangle(0, 0, cxNewImage, cyNewImage), new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
            g.Dispose();
            return Dest;
        }

        /// <summary>
        /// Stretches to exactly cxNew by cyNew, so the aspect ratio changes unless the caller keeps
        /// it.
        /// </summary>
        public static Bitmap ResizeImage(Bitmap Image, int cxNew, int cyNew)
        {
            if (Image == null)
                return null;

            Bitmap Dest = new Bitmap(cxNew, cyNew, PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(Dest);
            g.InterpolationMode = InterpolationMode.High;
            g.DrawImage(Image, new Rectangle(0, 0, cxNew, cyNew), new Rectangle(0, 0, Image.Width, Image.Height), GraphicsUnit.Pixel);
            g.Dispose();
            return Dest;
        }

        public static Bitmap ResizeImage_LongestEdge(Bitmap Image, int LongestSide)
        {
            if (Image == null)
                return null;

            // Scales by whichever side is longer; on a tie the height is used, which gives the
            // same factor. Example: 400x200 with LongestSide 100 gives factor 0.25 and a 100x50
            // result.
            if( Image.Width > Image.Height)
                return GraphicsUtils.ResizeImage(Image, (double)LongestSide / Image.Width);
            else
                return GraphicsUtils.ResizeImage(Image, (double)LongestSide / Image.Height);
        }

        public static Bitmap ResizeImage_Height(Bitmap Image, int HeightNew)
        {
            if (Image == null)
                return null;

            // Width follows the same factor, keeping the aspect ratio: 200x100 to height 50 gives
            // factor 0.5 and a 100x50 result.
            return GraphicsUtils.ResizeImage(Image, (double)HeightNew / Image.Height);
        }

        /// <summary>
        /// The path is disposed after stroking; the pen stays with the caller.
        /// </summary>
        public static void DrawRoundedRectangle(Graphics g, Rectangle Area, int CornerRadius, Pen Pen)
        {
            using (GraphicsPath path = CreateRoundedRectanglePath(Area, CornerRadius))
            {
                g.DrawPath(Pen, path);
            }
        }

        public static void FillRoundedRectangle(Graphics g, Rectangle Area, int CornerRadius, Brush Brush)
        {
            using (GraphicsPath path = CreateRoundedRectanglePath(Area, CornerRadius))
            {
                g.FillPath(Brush, path);
            }
        }

        /// <summary>
        /// Creates and disposes its own solid brush, unlike the Brush overload, where the caller
        /// keeps the brush.
        /// </summary>
        public static void FillRoundedRectangle(Graphics g, Rectangle Area, int CornerRadius, Color Color)
        {
            using (GraphicsPath path = CreateRoundedRectanglePath(Area, CornerRadius))
            {
                using (Brush b = new SolidBrush(Color))
                {
                    g.FillPath(b, path);
                }
            }
        }

        public static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius)
        {
            // Rounds all four corners with the same radius.
            return GraphicsUtils.CreateRoundedRectanglePath(rect, cornerRadius, true, true);
        }

        /// <summary>
        /// RoundTop controls the two top corners and RoundBottom controls the two bottom corners.
        /// </summary>
        public static GraphicsPath CreateRoundedRectanglePath(Rectangle rect, int cornerRadius, bool RoundTop, bool RoundBottom)
        {
            int TopCornerRadius = cornerRadius;
            int BottomCornerRadius = cornerRadius;

            if (RoundTop == false)
                TopCornerRadius = 0;

            if (RoundBottom == false)
                BottomCornerRadius = 0;

            // Shrinking width and height by one puts the right and bottom edges, drawn at X+Width
            // and Y+Height, on the last pixel column and row of the area rather than one past it.
            rect.Width -= 1;
            rect.Height -= 1;
            // GDI+ angles run clockwise from the positive x axis, so the corners are added
            // top-left (180), top-right (270), bottom-right (0), then bottom-left (90), tracing
            // the outline clockwise.
            GraphicsPath roundedRect = new GraphicsPath();
            // Arcs are added only for a positive radius; with a radius of zero the adjoining lines
            // meet in a square corner.
            if( TopCornerRadius > 0 )
                roundedRect.AddArc(rect.X, rect.Y, TopCornerRadius * 2, TopCornerRadius * 2, 180, 90);

            roundedRect.AddLine(rect.X + TopCornerRadius, rect.Y, rect.X + rect.Width - TopCornerRadius * 2, rect.Y);
            if( TopCornerRadius > 0 )
                roundedRect.AddArc(rect.X + rect.Width - TopCornerRadius * 2, rect.Y, TopCornerRadius * 2, TopCornerRadius * 2, 270, 90);

            roundedRect.AddLine(rect.X + rect.Width, rect.Y + TopCornerRadius * 2, rect.X + rect.Width, rect.Y + rect.Height - BottomCornerRadius * 2);
            if( BottomCornerRadius > 0 )
                roundedRect.AddArc(rect.X + rect.Width - BottomCornerRadius * 2, rect.Y + rect.Height - BottomCornerRadius * 2, BottomCornerRadius * 2, BottomCornerRadius * 2, 0, 90);

            roundedRect.AddLine(rect.X + rect.Width - BottomCornerRadius * 2, rect.Y + rect.Height, rect.X + BottomCornerRadius * 2, rect.Y + rect.Height);
            if( BottomCornerRadius > 0 )
                roundedRect.AddArc(rect.X, rect.Y + rect.Height - BottomCornerRadius * 2, BottomCornerRadius * 2, BottomCornerRadius * 2, 90, 90);

            roundedRect.AddLine(rect.X, rect.Y + rect.Height - BottomCornerRadius * 2, rect.X, rect.Y + TopCornerRadius * 2);
            // CloseFigure joins the last point back to the first, closing the outline for filling
            // and stroking.
            roundedRect.CloseFigure();
            return roundedRect;
        }
        public static ImageAttributes GetAlphaMatrix(int alpha)
        {
            ImageAttributes imgAttributes = null;

            // Full opacity returns null rather than an identity matrix.
            if (alpha != 255)
            {
                imgAttributes = new ImageAttributes();
                // This is the identity matrix except for the alpha diagonal, which multiplies each
                // pixel's alpha by alpha/255: alpha 128 gives about 0.5.
                ColorMatrix clrMatrix = new ColorMatrix(new float[][]{
                                                            new float[5] { 1.0f, 	0.0f, 	0.0f,   0.0f, 	0.0f},
                                                            new float[5] { 0.0f, 	1.0f, 	0.0f,   0.0f, 	0.0f},
                                                            new float[5] { 0.0f, 	0.0f, 	1.0f,   0.0f, 	0.0f},
                                                            new float[5] { 0.0f, 	0.0f, 	0.0f, (float)alpha / 255.0f, 	0.0f},
                                                            new float[5] { 0.0f, 	0.0f, 	0.0f,   0.0f, 	1.0f}});

                // ColorAdjustType.Bitmap applies the matrix only when these attributes draw
                // bitmaps.
                imgAttributes.SetColorMatrix(clrMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            }
            return imgAttributes;
        }
    }
}
