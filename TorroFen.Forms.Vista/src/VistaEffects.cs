/*
 * Gives the Vista controls their platform checks and the native entry points they call.
 * RunningOnVista gates IsGlassEnabled, so the composition query in dwmapi.dll runs only on NT 6 or
 * later, while the public imports are called straight by the controls. DrawGlowingText is the one
 * routine written here. It borrows the device context of a Graphics, has the theme API render the
 * text into an off-screen 32-bit bitmap and blits that back. Every GDI object it creates is
 * released in a finally block.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace TorroFen.Forms.Vista
{
	/// <summary>
	/// The Windows calls behind the controls. Off Windows NT 6 or later both flags are false, so the
	/// controls take their own painting paths and none of the calls is made.
	/// </summary>
	public static class VistaEffects
	{
		/// <summary>
		/// These are bit flags for the non-client theme options passed to SetWindowThemeAttribute,
		/// and they can be or-ed: 0x1 | 0x2 = 0x3 hides both the caption text and the icon.
		/// </summary>
		public const uint WTNCA_NODRAWCAPTION = 0x1;
		public const uint WTNCA_NODRAWICON = 0x2;

		/// <summary>
		/// True on Windows NT 6 (Vista) or later.
		/// </summary>
		public static bool RunningOnVista
		{
			get
			{
				// The platform test keeps a non-Windows system from passing, even if it reports a
				// major version of 6 or more.
				return Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major >= 6;
			}
		}

		/// <summary>
		/// True on Vista or later while desktop composition is on.
		/// </summary>
		public static bool IsGlassEnabled
		{
			get
			{
				// Returning early here means the import from dwmapi.dll, which earlier Windows
				// versions lack, is never called, so no DllNotFoundException can occur there.
				if (!RunningOnVista)
					return false;
				bool enabled;
				// The returned HRESULT is not checked; only the out value decides.
				DwmIsCompositionEnabled(out enabled);
				return enabled;
			}
		}

		/// <summary>
		/// By default a bool is marshalled as a 4-byte Win32 BOOL, which matches this API's out
		/// parameter.
		/// </summary>
		[DllImport("dwmapi.dll")]
		private static extern int DwmIsCompositionEnabled(out bool enabled);

		[DllImport("dwmapi.dll")]
		public static extern int DwmExtendFrameIntoClientArea(IntPtr hWnd, ref Margins margins);

		/// <summary>
		/// A string lParam goes across as a pointer to a UTF-16 copy that lives only for the call,
		/// so this overload suits messages whose lParam is text read during the call.
		/// </summary>
		[DllImport("user32.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

		/// <summary>
		/// TaskDialog is exported only by comctl32 version 6, which a process gets through
		/// Application.EnableVisualStyles or a manifest; with version 5 loaded, the call fails with
		/// EntryPointNotFoundException.
		/// </summary>
		[DllImport("comctl32.dll", CharSet = CharSet.Unicode)]
		public static extern int TaskDialog(IntPtr hWndParent, IntPtr hInstance, string title, string mainInstruction, string content, IntPtr commonButtons, int icon, out int button);

		[DllImport("uxtheme.dll")]
		public static extern int SetWindowThemeAttribute(IntPtr hWnd, WindowThemeAttributeType attribute, ref WindowThemeOptions options, uint size);

		#region Glowing text

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT { public int Left, Top, Right, Bottom; }

		[StructLayout(LayoutKind.Sequential)]
		private struct DTTOPTS
		{
			/// <summary>
			/// The fields must keep the native order and sizes, because dwSize tells the theme API
			/// which layout it is given; Point marshals as two ints, like POINT.
			/// </summary>
			public int dwSize, dwFlags, crText, crBorder, crShadow, iTextShadowType;
			public Point ptShadowOffset;
			public int iBorderSize, iFontPropId, iColorPropId, iStateId;
			public bool fApplyOverlay;
			public int iGlowSize;
			public IntPtr pfnDrawTextCallback, lParam;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct BITMAPINFOHEADER
		{
			public int biSize, biWidth, biHeight;
			public short biPlanes, biBitCount;
			public int biCompression, biSizeImage, biXPelsPerMeter, biYPelsPerMeter, biClrUsed, biClrImportant;
		}

		/// <summary>
		/// DTT_COMPOSITED makes the theme write alpha with the text, which is what lets it show on
		/// glass.
		/// </summary>
		private const int DTT_TEXTCOLOR = 0x1, DTT_COMPOSITED = 0x2000, DTT_GLOWSIZE = 0x800;
		private const int SRCCOPY = 0x00CC0020;

		[DllImport("gdi32.dll")] private static extern IntPtr CreateCompatibleDC(IntPtr hdc);
		[DllImport("gdi32.dll")] private static extern IntPtr CreateDIBSection(IntPtr hdc, ref BITMAPINFOHEADER bmi, uint usage, IntPtr bits, IntPtr section, uint offset);
		[DllImport("gdi32.dll")] private static extern IntPtr SelectObject(IntPtr hdc, IntPtr obj);
		[DllImport("gdi32.dll")] private static extern bool DeleteObject(IntPtr obj);
		[DllImport("gdi32.dll")] private static extern bool DeleteDC(IntPtr hdc);
		[DllImport("gdi32.dll")] private static extern bool BitBlt(IntPtr hdc, int x, int y, int w, int h, IntPtr src, int sx, int sy, int rop);
		[DllImport("uxtheme.dll", CharSet = CharSet.Unicode)]
		private static extern int DrawThemeTextEx(IntPtr theme, IntPtr hdc, int part, int state, string text, int length, int flags, ref RECT rect, ref DTTOPTS options);

		/// <summary>
		/// Draws the text with a glow behind it onto glass: the theme draws it into a 32 bit
		/// bitmap that keeps its alpha, which is then copied onto the target.
		/// </summary>
		public static void DrawGlowingText(Graphics gr, string text, Font font, Rectangle bounds, Color color, TextFormatFlags flags)
		{
			// While the HDC is held, the Graphics must not be drawn on; the finally block releases
			// it last.
			IntPtr hdc = gr.GetHdc();
			IntPtr memDC = CreateCompatibleDC(hdc);
			BITMAPINFOHEADER bmi = new BITMAPINFOHEADER();
			bmi.biSize = Marshal.SizeOf(typeof(BITMAPINFOHEADER));
			bmi.biWidth = bounds.Width;
			// A negative height makes the DIB top-down, so row 0 is the top, as in RECT; for
			// example, bounds of 200×30 give biWidth 200 and biHeight −30.
			bmi.biHeight = -bounds.Height;
			bmi.biPlanes = 1;
			bmi.biBitCount = 32;
			// Usage 0 asks for RGB colours; the pixel address is not requested, because only GDI
			// calls touch the bits.
			IntPtr dib = CreateDIBSection(hdc, ref bmi, 0, IntPtr.Zero, IntPtr.Zero, 0);
			IntPtr hFont = font.ToHfont();
			// The previously selected objects are kept so they can be selected back before the
			// font and bitmap are deleted, since GDI cannot delete an object still selected into a
			// DC.
			IntPtr oldBitmap = SelectObject(memDC, dib);
			IntPtr oldFont = SelectObject(memDC, hFont);
			try
			{
				// This constructor throws when visual styles are off; because it sits inside the
				// try, the GDI cleanup still runs.
				System.Windows.Forms.VisualStyles.VisualStyleRenderer renderer = new System.Windows.Forms.VisualStyles.VisualStyleRenderer(System.Windows.Forms.VisualStyles.VisualStyleElement.Window.Caption.Active);
				DTTOPTS options = new DTTOPTS();
				options.dwSize = Marshal.SizeOf(typeof(DTTOPTS));
				options.dwFlags = DTT_COMPOSITED | DTT_GLOWSIZE | DTT_TEXTCOLOR;
				options.crText = ColorTranslator.ToWin32(color);
				// The glow spreads 10 pixels around the glyphs, and any part that falls outside
				// the bitmap is cut off.
				options.iGlowSize = 10;
				RECT r = new RECT { Left = 0, Top = 0, Right = bounds.Width, Bottom = bounds.Height };
				// A length of −1 tells the API to draw the whole null-terminated string.
				DrawThemeTextEx(renderer.Handle, memDC, 0, 0, text, -1, (int)flags, ref r, ref options);
				// The whole rectangle is copied, including the alpha written by the theme, to the
				// same position on the target.
				BitBlt(hdc, bounds.Left, bounds.Top, bounds.Width, bounds.Height, memDC, 0, 0, SRCCOPY);
			}
			finally
			{
				SelectObject(memDC, oldFont);
				SelectObject(memDC, oldBitmap);
				DeleteObject(hFont);
				DeleteObject(dib);
				DeleteDC(memDC);
				gr.ReleaseHdc(hdc);
			}
		}

		#endregion
	}
}
