/*
 * Wraps the Win32 calls the app uses for screen DPI, shell launch, locking and ending the Windows
 * session. DoExitWin enables the shutdown privilege on the process token, then calls ExitWindowsEx
 * with the flags it is given. GetDpiX and GetDpiY each read one device capability of the screen.
 */
using System;
using System.Runtime.InteropServices;

namespace ePowerButton_NB;

internal class Win32Methods
{
	/// <summary>
	/// Pack = 1 lays out a count, one 64-bit privilege identifier and its attribute bits with no
	/// padding. AdjustTokenPrivileges reads this shape for a single privilege.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 1)]
	internal struct TokPriv1Luid
	{
		public int Count;

		public long Luid;

		public int Attr;
	}

	private const int LOGPIXELSX = 88;

	private const int LOGPIXELSY = 90;

	internal const int SE_PRIVILEGE_ENABLED = 2;

	internal const int TOKEN_QUERY = 8;

	internal const int TOKEN_ADJUST_PRIVILEGES = 32;

	internal const string SE_SHUTDOWN_NAME = "SeShutdownPrivilege";

	/// <summary>
	/// The EWX values are bit flags that callers combine with OR, as RunCommand does with
	/// EWX_SHUTDOWN and EWX_HYBRID_SHUTDOWN.
	/// </summary>
	internal const int EWX_LOGOFF = 0;

	internal const int EWX_SHUTDOWN = 1;

	internal const int EWX_REBOOT = 2;

	internal const int EWX_FORCE = 4;

	internal const int EWX_POWEROFF = 8;

	internal const int EWX_RESTARTAPPS = 64;

	internal const int EWX_HYBRID_SHUTDOWN = 4194304;

	/// <summary>
	/// Each read takes a screen DC and releases it.
	/// </summary>
	public static double GetDpiX => GetScreenDeviceCaps(LOGPIXELSX);

	public static double GetDpiY => GetScreenDeviceCaps(LOGPIXELSY);

	private static int GetScreenDeviceCaps(int index)
	{
		// A zero window handle gives a DC for the whole screen, which must be released with the
		// same handle.
		IntPtr hdc = GetDC(IntPtr.Zero);
		int caps = GetDeviceCaps(hdc, index);
		ReleaseDC(IntPtr.Zero, hdc);
		return caps;
	}

	[DllImport("gdi32.dll")]
	public static extern int GetDeviceCaps(IntPtr hdc, int Index);

	[DllImport("user32.dll")]
	public static extern IntPtr GetDC(IntPtr Hwnd);

	[DllImport("user32.dll")]
	public static extern int ReleaseDC(IntPtr Hwnd, IntPtr hdc);

	[DllImport("shell32.dll")]
	public static extern int ShellExecute(IntPtr hwnd, string lpszOp, string lpszFile, string lpszParams, string lpszDir, int FsShowCmd);

	[DllImport("user32.dll")]
	public static extern void LockWorkStation();

	[DllImport("kernel32.dll", ExactSpelling = true)]
	internal static extern IntPtr GetCurrentProcess();

	[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
	internal static extern bool OpenProcessToken(IntPtr h, int acc, ref IntPtr phtok);

	[DllImport("advapi32.dll", SetLastError = true)]
	internal static extern bool LookupPrivilegeValue(string host, string name, ref long pluid);

	[DllImport("advapi32.dll", ExactSpelling = true, SetLastError = true)]
	internal static extern bool AdjustTokenPrivileges(IntPtr htok, bool disall, ref TokPriv1Luid newst, int len, IntPtr prev, IntPtr relen);

	[DllImport("user32.dll", ExactSpelling = true, SetLastError = true)]
	internal static extern bool ExitWindowsEx(int flg, int rea);

	public static void DoExitWin(int flg)
	{
		IntPtr currentProcess = GetCurrentProcess();
		TokPriv1Luid tokPriv1Luid = default(TokPriv1Luid);
		IntPtr phtok = IntPtr.Zero;
		// Both rights are needed to enable the shutdown privilege. Return values here and below
		// are not checked.
		OpenProcessToken(currentProcess, TOKEN_QUERY | TOKEN_ADJUST_PRIVILEGES, ref phtok);
		tokPriv1Luid.Count = 1;
		// Cleared before LookupPrivilegeValue writes the identifier of the shutdown privilege into
		// it by reference.
		tokPriv1Luid.Luid = 0L;
		// Without this privilege ExitWindowsEx refuses to shut the machine down.
		tokPriv1Luid.Attr = SE_PRIVILEGE_ENABLED;
		LookupPrivilegeValue(null, SE_SHUTDOWN_NAME, ref tokPriv1Luid.Luid);
		// A length of 0 and null pointers mean the previous privilege state is not returned.
		AdjustTokenPrivileges(phtok, disall: false, ref tokPriv1Luid, 0, IntPtr.Zero, IntPtr.Zero);
		// Reason code 0 passes no shutdown reason.
		ExitWindowsEx(flg, 0);
	}
}
