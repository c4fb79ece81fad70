/*
 * Wraps a 32-bit GDI DIB section so the same pixel memory can be used both through a GDI bitmap
 * handle and as a System.Drawing.Bitmap. The constructors create the DIB with CreateDIB32, then
 * wrap its Bits pointer in a Bitmap with straight or premultiplied ARGB format. GetHdc lazily
 * builds one memory DC with the DIB selected and caches it in MemDCLast. BlendTo uses that DC as
 * the AlphaBlend source and leaves it cached. Dispose releases the cached DCs, disposes the
 * managed Bitmap, and only then deletes the DIB handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace Jalmetro.Common.RenderPanels
{
	public class Bitmap32:IDisposable
	{
		/// <summary>
		/// Values for BLENDFUNCTION: AC_SRC_OVER goes in BlendOp, and AC_SRC_ALPHA goes in
		/// AlphaFormat to make AlphaBlend use each source pixel's own alpha on top of
		/// SourceConstantAlpha.
		/// </summary>
		internal const int AC_SRC_OVER = 0;
		internal const int AC_SRC_ALPHA = 1;

		#region PInvokes
		////http://www.pinvoke.net/default.aspx/gdi32.GradientFill
		////http://msdn.microsoft.com/en-us/library/windows/desktop/dd183393(v=vs.85).aspx

		[DllImport("gdi32.dll", SetLastError = true)]
		private static extern IntPtr CreateDIBSection(IntPtr hdc, [In] [MarshalAs(UnmanagedType.LPStruct)]BITMAPINFO pbmi, uint iUsage, out IntPtr ppvBits, IntPtr hSection, uint dwOffset);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteObject(IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[DllImport("gdi32.dll")]
		public static extern bool DeleteDC(IntPtr hdc);

		[DllImport("user32.dll")]
		public static extern IntPtr GetDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern IntPtr GetWindowDC(IntPtr hWnd);

		[DllImport("user32.dll")]
		public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);

		[DllImport("gdi32.dll")]
		public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

		/// <summary>
		/// Bound to the GdiAlphaBlend export of gdi32, which BlendTo calls.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "GdiAlphaBlend")]
		public static extern bool AlphaBlend(IntPtr hdcDest, int nXOriginDest, int nYOriginDest, int nWidthDest, int nHeightDest, IntPtr hdcSrc, int nXOriginSrc, int nYOriginSrc, int nWidthSrc, int nHeightSrc, BLENDFUNCTION blendFunction);

		/// <summary>
		/// The first eleven fields follow the BITMAPINFOHEADER layout, whose 40-byte size
		/// CreateDIB32 writes into biSize; the trailing colors field comes after the header and is
		/// never set here.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class BITMAPINFO
		{
			public uint biSize;
			public int biWidth, biHeight;
			public short biPlanes, biBitCount;
			public uint biCompression, biSizeImage;
			public int biXPelsPerMeter, biYPelsPerMeter;
			public uint biClrUsed, biClrImportant;

			public int colors;
		}

		/// <summary>
		/// Its four bytes are passed by value in declaration order; they are private, so only the
		/// constructor can set them.
		/// </summary>
		public struct BLENDFUNCTION
		{
			public BLENDFUNCTION(byte op, byte flags, byte alpha, byte format) { BlendOp = op; BlendFlags = flags; SourceConstantAlpha = alpha; AlphaFormat = format; }
			byte BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat;
		}
		#endregion

		private Bitmap _Bitmap = null;
		public Bitmap Bitmap
		{
			get { return _Bitmap; }
			private set { _Bitmap = value; }
		}

		private IntPtr _Hbm = IntPtr.Zero; //Handle: Actually the hbitmap for the device context.
		public IntPtr Hbm
		{
			get { return _Hbm; }
			private set { _Hbm = value; }
		}

		/// <summary>
		/// Points into memory owned by the DIB section, so it is valid only until Dispose deletes
		/// _Hbm.
		/// </summary>
		private IntPtr _Bits = IntPtr.Zero; //Pointer to the underlying buffer or structure: only as an image can this be easily converted to a managed C# bitmap image
		public IntPtr Bits
		{
			get { return _Bits; }
			private set { _Bits = value; }
		}

		/// <summary>
		/// Runs the same release path as an explicit Dispose, including the Win32 DC and bitmap
		/// handles.
		/// </summary>
		~Bitmap32()
		{
			Dispose();
		}

		/// <summary>
		/// HDCUseCount is raised by GetHdc, but ReleaseHdc frees the cached DC whenever one exists,
		/// so the count never delays the release.
		/// </summary>
		int HDCUseCount = 0;
		IntPtr MemDCLast = IntPtr.Zero;
		IntPtr MemDCOldBitmap = IntPtr.Zero;

		int ScreenHDCUseCount = 0;
		IntPtr ScreenDCLast = IntPtr.Zero;

		/// <summary>
		/// If CreateDIBSection fails, _Hbm stays zero and Bitmap stays null, so Width, Height and
		/// Size all report zero.
		/// </summary>
		public Bitmap32(int Width, int Height)
		{
			_Hbm = CreateDIB32(Width, Height, out _Bits);
			if (_Hbm != IntPtr.Zero) _Bitmap = CreateBitmapFromBits(Width, Height, _Bits);
		}
		/// <summary>
		/// Premultiplied selects Format32bppPArgb for the managed wrapper; the DIB itself is
		/// created the same way in both cases.
		/// </summary>
		public Bitmap32(int Width, int Height, bool Premultiplied)
		{
			_Hbm = CreateDIB32(Width, Height, out _Bits);
			if (_Hbm != IntPtr.Zero)
			{
				if (Premultiplied) _Bitmap = CreateBitmapFromBits_Premultiplied(Width, Height, _Bits);
				else _Bitmap = CreateBitmapFromBits(Width, Height, _Bits);
			}
		}
		/// <summary>
		/// The format argument is ignored; the result is always Format32bppArgb.
		/// </summary>
		public Bitmap32(int Width, int Height, System.Drawing.Imaging.PixelFormat PixelFormatToIgnore) : this(Width, Height) { }

		public int Width
		{ get { if (Bitmap == null) return 0; else return Bitmap.Width; } }
		public int Height
		{ get { if (Bitmap == null) return 0; else return Bitmap.Height; } }
		public System.Drawing.Size Size { get { if (Bitmap == null) return new System.Drawing.Size(); else return Bitmap.Size; } }

		#region Static helper methods

		////http://msdn.microsoft.com/en-us/library/windows/desktop/dd183362%28v=vs.85%29.aspx
		////http://www.pinvoke.net/default.aspx/gdi32/AlphaBlend.html

		public static explicit operator System.Drawing.Bitmap(Bitmap32 x)
		{
			return x._Bitmap;
		}

		public static IntPtr CreateDIB32(int Width, int Height)
		{
			IntPtr Bits = IntPtr.Zero;
			return CreateDIB32(Width, Height, out Bits);
		}
		/// <summary>
		/// A positive Height gives a bottom-up DIB and a negative one a top-down DIB. The window DC
		/// is needed only for the CreateDIBSection call and is released right after it.
		/// </summary>
		public static IntPtr CreateDIB32(int Width, int Height, out IntPtr Bits)
		{
			////http://msdn.microsoft.com/en-us/library/windows/desktop/dd183494%28v=vs.85%29.aspx

			IntPtr HDC = GetWindowDC(IntPtr.Zero);

			BITMAPINFO bi = new BITMAPINFO();
			bi.biSize = 40;
			bi.biWidth = Width;
			bi.biHeight = Height;
			bi.biPlanes = 1;
			bi.biBitCount = 32; // four 8 bit components
			bi.biXPelsPerMeter = 10000;
			bi.biYPelsPerMeter = 10000;
			bi.biCompression = 0; // BI_RGB = 0
								  //the fields below are not used for the BI_RGB format
			bi.biClrUsed = 0;
			bi.biClrImportant = 0;

			IntPtr HBM = CreateDIBSection(HDC, bi, 0, out Bits, IntPtr.Zero, 0);

			ReleaseDC(IntPtr.Zero, HDC);

			return HBM;
		}

		/// <summary>
		/// 32-bit rows are already 4-byte aligned, so the stride is 4*Width with no padding. For a
		/// bottom-up DIB, Scan0 is the last row in memory and the stride is negative. For Width 10
		/// and Height 5, rows are 40 bytes and Scan0 is Bits+200-40 = Bits+160.
		/// </summary>
		public static System.Drawing.Bitmap CreateBitmapFromBits(int Width, int Height, IntPtr Bits)
		{
			////http://stackoverflow.com/questions/1414104/add-alpha-channel-to-existing-image-in-c-sharp

			//Negative height means a top-down DIB
			if (Height < 0) return new System.Drawing.Bitmap(Width, System.Math.Abs(Height), 4 * Width, System.Drawing.Imaging.PixelFormat.Format32bppArgb, Bits);
			else return new System.Drawing.Bitmap(Width, Height, -4 * Width, System.Drawing.Imaging.PixelFormat.Format32bppArgb, (IntPtr)((long)Bits + (Width * Height * 4) - (Width * 4)));
		}
		/// <summary>
		/// Same layout as CreateBitmapFromBits, but tagged Format32bppPArgb so GDI+ treats the
		/// color bytes as already multiplied by alpha.
		/// </summary>
		public static System.Drawing.Bitmap CreateBitmapFromBits_Premultiplied(int Width, int Height, IntPtr Bits)
		{
			////http://stackoverflow.com/questions/1414104/add-alpha-channel-to-existing-image-in-c-sharp

			//Negative height means a top-down DIB
			if (Height < 0) return new System.Drawing.Bitmap(Width, System.Math.Abs(Height), 4 * Width, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, Bits);
			else return new System.Drawing.Bitmap(Width, Height, -4 * Width, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, (IntPtr)((long)Bits + (Width * Height * 4) - (Width * 4)));
		}

		/// <summary>
		/// Returns zero when there is no DIB. Otherwise it returns the cached DC, or makes a memory
		/// DC compatible with the screen and selects the DIB into it. The bitmap it displaced is
		/// kept so ReleaseHdc can restore it before deleting the DC.
		/// </summary>
		public IntPtr GetHdc()
		{
			//dcMain
			if (_Hbm == IntPtr.Zero) return IntPtr.Zero;
			HDCUseCount++;
			if (MemDCLast != IntPtr.Zero) return MemDCLast;

			IntPtr hdc = GetDC(IntPtr.Zero);

			MemDCLast = CreateCompatibleDC(hdc);
			MemDCOldBitmap = SelectObject(MemDCLast, _Hbm);
			ReleaseDC(IntPtr.Zero, hdc);

			return MemDCLast;
		}
		/// <summary>
		/// Selecting the old bitmap back before DeleteDC frees the DIB from the DC, so Dispose can
		/// then delete the DIB handle.
		/// </summary>
		public void ReleaseHdc()
		{
			HDCUseCount--;
			if (HDCUseCount < 0) HDCUseCount = 0;
			if (MemDCLast != IntPtr.Zero)
			{
				SelectObject(MemDCLast, MemDCOldBitmap);
				DeleteDC(MemDCLast);
				MemDCLast = IntPtr.Zero;
				MemDCOldBitmap = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Caches one screen DC; repeat calls return it until ReleaseScreenHdc hands it back.
		/// </summary>
		public IntPtr GetScreenHdc()
		{
			//ScreenDC
			ScreenHDCUseCount++;
			if (ScreenDCLast != IntPtr.Zero) return ScreenDCLast;
			ScreenDCLast = GetDC(IntPtr.Zero);
			return ScreenDCLast;
		}
		public void ReleaseScreenHdc()
		{
			ScreenHDCUseCount--;
			if (ScreenHDCUseCount < 0) ScreenHDCUseCount = 0;
			if (ScreenDCLast != IntPtr.Zero)
			{
				ReleaseDC(IntPtr.Zero, ScreenDCLast);
				ScreenDCLast = IntPtr.Zero;
			}
		}

		/// <summary>
		/// Blends the whole bitmap at (x, y). Alpha is scaled from 0..1 and clamped to 0..255; for
		/// example, 0.5 gives Math.Round(127.5) = 128.
		/// </summary>
		public void BlendTo(IntPtr hdc, int x, int y, double alpha)
		{
			int a = (int)System.Math.Round(alpha * 255.0);
			AlphaBlend(hdc, x, y, Width, Height, GetHdc(), 0, 0, Width, Height, new BLENDFUNCTION(AC_SRC_OVER, 0, (byte)System.Math.Max(0, System.Math.Min(a, 255)), AC_SRC_ALPHA));
		}
		/// <summary>
		/// When cx and cy differ from cxSrc and cySrc, AlphaBlend stretches the source rectangle; a
		/// is clamped to 0..255 before it is cast to byte.
		/// </summary>
		public void BlendTo(IntPtr hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc, int a)
		{
			AlphaBlend(hdc, x, y, cx, cy, GetHdc(), xSrc, ySrc, cxSrc, cySrc, new BLENDFUNCTION(AC_SRC_OVER, 0, (byte)System.Math.Max(0, System.Math.Min(a, 255)), AC_SRC_ALPHA));
		}
		public void BlendTo(IntPtr hdc, int x, int y, int cx, int cy, int xSrc, int ySrc, int cxSrc, int cySrc, double alpha)
		{
			int a = (int)System.Math.Round(alpha * 255.0);
			AlphaBlend(hdc, x, y, cx, cy, GetHdc(), xSrc, ySrc, cxSrc, cySrc, new BLENDFUNCTION(AC_SRC_OVER, 0, (byte)System.Math.Max(0, System.Math.Min(a, 255)), AC_SRC_ALPHA));
		}

		/// <summary>
		/// Makes every pixel fully opaque in place by writing 255 into each alpha byte of the
		/// wrapped Bitmap.
		/// </summary>
		public void ResetAlphaChannel()
		{
			ResetAlphaChannel(this.Bitmap);
		}
		private static Bitmap ResetAlphaChannel(Bitmap Image)
		{
			////http://stackoverflow.com/questions/1414104/add-alpha-channel-to-existing-image-in-c-sharp

			if (Image == null || Image.Width == 0 || Image.Height == 0) return Image;

			var bitmapData = Image.LockBits(new Rectangle(0, 0, Image.Width, Image.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			if (bitmapData.Scan0 == IntPtr.Zero) { Image.UnlockBits(bitmapData); return Image; }
			// The walk below treats the pixels as one unbroken run, which holds only when rows
			// carry no padding beyond 4 bytes per pixel.
			if (System.Math.Abs(bitmapData.Stride) != 4 * bitmapData.Width) { Image.UnlockBits(bitmapData); return Image; } //not 32-bit

			var numPixels = bitmapData.Height * bitmapData.Width;
			unsafe
			{
				const int offset = 4;
				// In Format32bppArgb memory each pixel is stored as B, G, R, A, so p[3] is the
				// alpha byte.
				byte* p = (byte*)bitmapData.Scan0.ToPointer();
				// A bottom-up bitmap's rows run back from Scan0, so the walk starts at its lowest row.
				if (bitmapData.Stride < 0)
					p += (bitmapData.Height - 1) * bitmapData.Stride;

				// Starting at the lowest address, numPixels steps of 4 bytes cover every row
				// because the rows are contiguous.
				for (var i = 0; i < numPixels; ++i)
				{
					p[3] = 0xFF;
					p += offset;
				}
			}

			Image.UnlockBits(bitmapData);
			return Image;
		}

		#endregion

		#region Dispose

		/// <summary>
		/// Both counters are forced to zero so the release calls always run. A second call, such as
		/// from the finalizer, finds the handles zeroed and the Bitmap null, so it frees nothing
		/// again.
		/// </summary>
		public void Dispose()
		{
			HDCUseCount = 0;
			ReleaseHdc();

			ScreenHDCUseCount = 0;
			ReleaseScreenHdc();

			//Win GC must be freed before its Bitmap (hBitmap) is freed
			if (_Bitmap != null) _Bitmap.Dispose(); _Bitmap = null;

			//DIBSection must be freed after the Win GC source (GetDC, then Bitmap above are all freed)

			if (_Hbm != IntPtr.Zero) DeleteObject(_Hbm);

			//Last, cleanup simple pointers: These aren't the actual objects, they are just pointers to those objects, all of which we have deleted/released/disposed
			_Hbm = IntPtr.Zero;
			_Bits = IntPtr.Zero;
		}
		#endregion

	}
}
