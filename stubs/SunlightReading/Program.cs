// Stand-in for SunlightReading.exe, the display-effect helper that ships beside LumiFlex (the effect
// is not rebuilt): it opens a window of class SUNLIGHTREADING titled "Quick Access Sunlight Reading"
// and ends when that window gets WM_CLOSE.
using System;
using System.Runtime.InteropServices;

namespace SunlightReading;

internal static class Program
{
	private delegate IntPtr WndProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

	[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
	private struct WNDCLASS
	{
		public uint style;
		public WndProc lpfnWndProc;
		public int cbClsExtra;
		public int cbWndExtra;
		public IntPtr hInstance;
		public IntPtr hIcon;
		public IntPtr hCursor;
		public IntPtr hbrBackground;
		public string lpszMenuName;
		public string lpszClassName;
	}

	[StructLayout(LayoutKind.Sequential)]
	private struct MSG
	{
		public IntPtr hwnd;
		public uint message;
		public IntPtr wParam;
		public IntPtr lParam;
		public uint time;
		public int x;
		public int y;
	}

	private const uint WM_DESTROY = 2;

	// WS_VISIBLE | WS_OVERLAPPEDWINDOW
	private const uint WindowStyle = 0x10CF0000;

	// COLOR_WINDOW + 1
	private const int WindowBrush = 6;

	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	private static extern ushort RegisterClass(ref WNDCLASS wndClass);

	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	private static extern IntPtr CreateWindowEx(uint exStyle, string className, string windowName, uint style, int x, int y, int width, int height, IntPtr parent, IntPtr menu, IntPtr instance, IntPtr param);

	[DllImport("user32.dll", CharSet = CharSet.Unicode)]
	private static extern IntPtr DefWindowProc(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

	[DllImport("user32.dll")]
	private static extern int GetMessage(out MSG msg, IntPtr hWnd, uint filterMin, uint filterMax);

	[DllImport("user32.dll")]
	private static extern IntPtr DispatchMessage(ref MSG msg);

	[DllImport("user32.dll")]
	private static extern void PostQuitMessage(int exitCode);

	// Kept in a field so the collector does not free the callback while the window lives.
	private static readonly WndProc Procedure = (hWnd, msg, wParam, lParam) =>
	{
		// WM_CLOSE goes to DefWindowProc, which destroys the window; then the loop ends.
		if (msg == WM_DESTROY)
			PostQuitMessage(0);
		return DefWindowProc(hWnd, msg, wParam, lParam);
	};

	[STAThread]
	private static void Main()
	{
		WNDCLASS wndClass = new WNDCLASS { lpfnWndProc = Procedure, hInstance = Marshal.GetHINSTANCE(typeof(Program).Module), hbrBackground = (IntPtr)WindowBrush, lpszClassName = "SUNLIGHTREADING" };
		RegisterClass(ref wndClass);
		CreateWindowEx(0, "SUNLIGHTREADING", "Quick Access Sunlight Reading", WindowStyle, 100, 100, 400, 200, IntPtr.Zero, IntPtr.Zero, wndClass.hInstance, IntPtr.Zero);
		while (GetMessage(out MSG msg, IntPtr.Zero, 0, 0) > 0)
			DispatchMessage(ref msg);
	}
}
