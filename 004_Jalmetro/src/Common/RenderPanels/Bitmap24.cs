using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;

namespace Jalmetro.Common.RenderPanels
{
	/// <summary>
	/// Same design as Bitmap32 for a 24-bit DIB. There is no alpha channel, so this class has no
	/// blending or alpha reset.
	/// </summary>
	public class Bitmap24:IDisposable
	{
		#region PInvokes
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
		#endregion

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

		private IntPtr _Bits = IntPtr.Zero; //Pointer to the underlying buffer or structure: only as an image can this be easily converted to a managed C# bitmap image
		public IntPtr Bits
		{
			get { return _Bits; }
			private set { _Bits = value; }
		}

		~Bitmap24()
		{
			Dispose();
		}

		int HDCUseCount = 0;
		IntPtr MemDCLast = IntPtr.Zero;
		IntPtr MemDCOldBitmap = IntPtr.Zero;

		int ScreenHDCUseCount = 0;
		IntPtr ScreenDCLast = IntPtr.Zero;

		/// <summary>
		/// If the DIB cannot be created, Bitmap stays null and the size properties report zero.
		/// </summary>
		public Bitmap24(int Width, int Height)
		{
			_Hbm = CreateDIB24(Width, Height, out _Bits);
			if (_Hbm != IntPtr.Zero) _Bitmap = CreateBitmapFromBits(Width, Height, _Bits);
		}
		public Bitmap24(int Width, int Height, System.Drawing.Imaging.PixelFormat PixelFormatToIgnore) : this(Width, Height) { }

		public int Width
		{ get { if (Bitmap == null) return 0; else return Bitmap.Width; } }
		public int Height
		{ get { if (Bitmap == null) return 0; else return Bitmap.Height; } }
		public System.Drawing.Size Size { get { if (Bitmap == null) return new System.Drawing.Size(); else return Bitmap.Size; } }

		#region Static helper methods

		////http://msdn.microsoft.com/en-us/library/windows/desktop/dd183362%28v=vs.85%29.aspx
		////http://www.pinvoke.net/default.aspx/gdi32/AlphaBlend.html

		public static explicit operator System.Drawing.Bitmap(Bitmap24 x)
		{
			// Shares pixel memory with this object and becomes invalid once this object is
			// disposed.
			return x._Bitmap;
		}

		public static IntPtr CreateDIB24(int Width, int Height)
		{
			IntPtr Bits = IntPtr.Zero;
			return CreateDIB24(Width, Height, out Bits);
		}
		/// <summary>
		/// A positive Height gives a bottom-up DIB. Bits points into memory owned by the returned
		/// section and freed with it. A zero handle means creation failed.
		/// </summary>
		public static IntPtr CreateDIB24(int Width, int Height, out IntPtr Bits)
		{
			////24/16 Bitmaps
			////http://msdn.microsoft.com/en-us/library/windows/desktop/dd183494%28v=vs.85%29.aspx

			IntPtr HDC = GetWindowDC(IntPtr.Zero);

			BITMAPINFO bi = new BITMAPINFO();
			// 40 is the bare header size; Marshal.SizeOf would also count the trailing colors
			// field.
			bi.biSize = 40;
			bi.biWidth = Width;
			bi.biHeight = Height;
			bi.biPlanes = 1;
			bi.biBitCount = 24; // three 8 bit components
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
		/// GDI pads each 24-bit row to a multiple of 4 bytes, so the stride is rounded up: width 10
		/// gives 30 bytes of pixels and a stride of 32. A bottom-up DIB starts at its last row, so
		/// for height 5 the Bitmap begins at byte 4*32 = 128 with stride -32.
		/// </summary>
		public static System.Drawing.Bitmap CreateBitmapFromBits(int Width, int Height, IntPtr Bits)
		{
			////http://stackoverflow.com/questions/1414104/add-alpha-channel-to-existing-image-in-c-sharp
			////24/16 Bitmaps

			//Negative height means a top-down DIB
			int stride = ((Width * 24 + 31) & ~31) >> 3; // RAW image size +3 to make it divide to 4 (align to 4 bytes) (GDI requirement)
			if (Height < 0) return new System.Drawing.Bitmap(Width, Math.Abs(Height), stride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, Bits);
			else return new System.Drawing.Bitmap(Width, Height, -stride, System.Drawing.Imaging.PixelFormat.Format24bppRgb, (IntPtr)((long)Bits + (Height - 1) * stride));
		}

		/// <summary>
		/// One memory DC is created on first use and shared by every caller until ReleaseHdc.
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
		/// Frees the memory DC on every call, regardless of the use count. The old bitmap is
		/// selected back first so the DIB can later be deleted.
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

		#endregion

		#region Dispose

		/// <summary>
		/// Frees in dependency order and zeroes the handles, so calling again, as the finalizer
		/// does, frees nothing twice.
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
