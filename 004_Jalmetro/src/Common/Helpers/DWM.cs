using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Jalmetro.Common.RenderPanels;

namespace Jalmetro.Common.Helpers
{
	/// <summary>
	/// Themed text drawn with the alpha that glass needs (Windows Vista and later only).
	/// </summary>
	public static class DWM
	{
		const int DTT_TEXTCOLOR = 1;
		const int DTT_COMPOSITED = 0x2000;
		const int DTT_GLOWSIZE = 0x800;

		[StructLayout(LayoutKind.Sequential)]
		struct RECT
		{
			public int Left, Top, Right, Bottom;
		}

		[StructLayout(LayoutKind.Sequential)]
		struct DTTOPTS
		{
			public int dwSize, dwFlags, crText, crBorder, crShadow, iTextShadowType;
			public Point ptShadowOffset;
			public int iBorderSize, iFontPropId, iColorPropId, iStateId;
			public bool fApplyOverlay;
			public int iGlowSize;
			public IntPtr pfnDrawTextCallback, lParam;
		}

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		static extern IntPtr OpenThemeData(IntPtr hwnd, string pszClassList);

		[DllImport("uxtheme.dll")]
		static extern int CloseThemeData(IntPtr hTheme);

		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		static extern int DrawThemeTextEx(IntPtr hTheme, IntPtr hdc, int iPartId, int iStateId, string pszText, int cchText, int dwTextFlags, ref RECT pRect, ref DTTOPTS pOptions);

		public static void DrawTextOnGlass(Graphics g, string Text, Font Font, Rectangle Bounds, Color TextColor, TextFormatFlags Flags)
		{
			DrawTextOnGlass(g, Text, Font, Bounds, TextColor, 0, 1, Flags);
		}

		/// <summary>
		/// Draws Text with a glow of GlowSize pixels; each of Passes draws it once more over the
		/// last, making it stronger.
		/// </summary>
		public static void DrawTextOnGlass(Graphics g, string Text, Font Font, Rectangle Bounds, Color TextColor, int GlowSize, int Passes, TextFormatFlags Flags)
		{
			if (Bounds.Width <= 0 || Bounds.Height <= 0)
				return;
			IntPtr hdc = g.GetHdc();
			try
			{
				IntPtr memdc = Bitmap32.CreateCompatibleDC(hdc);
				IntPtr bits;
				IntPtr dib = Bitmap32.CreateDIB32(Bounds.Width, -Bounds.Height, out bits);
				IntPtr oldBitmap = Bitmap32.SelectObject(memdc, dib);
				IntPtr font = Font.ToHfont();
				IntPtr oldFont = Bitmap32.SelectObject(memdc, font);
				IntPtr theme = OpenThemeData(IntPtr.Zero, "WINDOW");
				DTTOPTS options = new DTTOPTS();
				options.dwSize = Marshal.SizeOf(typeof(DTTOPTS));
				options.dwFlags = DTT_COMPOSITED | DTT_GLOWSIZE | DTT_TEXTCOLOR;
				options.crText = ColorTranslator.ToWin32(TextColor);
				options.iGlowSize = GlowSize;
				RECT area = new RECT() { Right = Bounds.Width, Bottom = Bounds.Height };
				for (int i = 0; i < Math.Max(1, Passes); i++)
					DrawThemeTextEx(theme, memdc, 0, 0, Text, -1, (int)Flags, ref area, ref options);
				// The DIB holds premultiplied text: it is blended over what is already drawn, with
				// the colour's alpha (which crText drops) as the constant alpha.
				Bitmap32.AlphaBlend(hdc, Bounds.Left, Bounds.Top, Bounds.Width, Bounds.Height, memdc, 0, 0, Bounds.Width, Bounds.Height, new Bitmap32.BLENDFUNCTION(Bitmap32.AC_SRC_OVER, 0, TextColor.A, Bitmap32.AC_SRC_ALPHA));
				CloseThemeData(theme);
				Bitmap32.SelectObject(memdc, oldFont);
				Bitmap32.DeleteObject(font);
				Bitmap32.SelectObject(memdc, oldBitmap);
				Bitmap32.DeleteObject(dib);
				Bitmap32.DeleteDC(memdc);
			}
			finally
			{
				g.ReleaseHdc(hdc);
			}
		}
	}
}
