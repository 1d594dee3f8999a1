using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;

namespace ePowerButton_NB;

public partial class App : Application
{
	private enum ACTIONSTATE
	{
		None,
		Lock,
		Sleep,
		Hibernate,
		Restart,
		Shutdown,
		Turn_Display_Off
	}

	internal static string WindowTitle;

	private static int WM_SYSCOMMAND = 274;

	private static int SC_MONITORPOWER = 61808;

	[DllImport("User32.Dll")]
	public static extern int SetForegroundWindow(IntPtr hwnd);

	[DllImport("User32.Dll")]
	public static extern int SetActiveWindow(IntPtr hwnd);

	[DllImport("user32.dll")]
	public static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

	[DllImport("user32.dll")]
	public static extern int FindWindow(string strclassName, string strWindowName);

	[DllImport("user32.dll")]
	private static extern int SendMessage(int hWnd, int Msg, int wParam, int lParam);

	[STAThread]
	public static void Main(string[] args)
	{
		if (!CheckGuestAccount())
		{
			string text = "Alririo";
			string text2 = " Power Button";
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\OEM\\Quick Access", writable: false);
			if (registryKey != null)
			{
				try
				{
					text = registryKey.GetValue("Manufacturer_Name").ToString();
				}
				catch
				{
				}
				registryKey.Close();
			}
			// The window title is built the same way as the running instance's title, so
			// FindWindow can locate it. The en-US culture without user overrides keeps the
			// title-casing stable.
			text2 = new global::System.Globalization.CultureInfo("en-US", useUserOverride: false).TextInfo.ToTitleCase(text) + text2;
			WindowTitle = text2;
			int num = FindWindow(null, text2);
			// When an instance already exists, argument runs do nothing. A bare run sends it the
			// custom message 32769 (WM_APP + 1).
			if (num > 0)
			{
				if (args.Length != 0)
				{
					return;
				}
				SendMessage(num, 32769, 0, 0);
			}
			else if (args.Length != 0)
			{
				RunCommand(args[0]);
				// This is a separate if, not else-if, so "-s" still reaches here. Any unknown
				// argument does nothing.
				if (args[0] == "-s")
				{
					apprun_check(args[0]);
				}
			}
			else
			{
				apprun_check("0");
			}
		}
	}

	/// <summary>
	/// Runs the action of argument "1" to "4"; the window's buttons call it too.
	/// </summary>
	internal static void RunCommand(string command)
	{
		if (command == "1")
		{
			global::System.Windows.Forms.Application.SetSuspendState(global::System.Windows.Forms.PowerState.Suspend, force: true, disableWakeEvent: false);
		}
		else if (command == "2")
		{
			global::System.Windows.Forms.Application.SetSuspendState(global::System.Windows.Forms.PowerState.Hibernate, force: true, disableWakeEvent: false);
		}
		else if (command == "3")
		{
			// When updates are pending, a plain shutdown is used; otherwise a hybrid one.
			if (DoShutdownAndUpdate())
			{
				Win32Methods.DoExitWin(Win32Methods.EWX_SHUTDOWN);
			}
			else
			{
				Win32Methods.DoExitWin(Win32Methods.EWX_SHUTDOWN | Win32Methods.EWX_HYBRID_SHUTDOWN);
			}
		}
		else if (command == "4")
		{
			bool flag = true;
			// The -1 target broadcasts to all top-level windows. lParam 2 turns the
			// display off, while -1 would turn it on.
			SendMessage(-1, WM_SYSCOMMAND, SC_MONITORPOWER, flag ? 2 : (-1));
		}
	}

	protected static void apprun_check(string command)
	{
		App app = new App();
		app.InitializeComponent();
		Process currentProcess = Process.GetCurrentProcess();
		Process[] processesByName = Process.GetProcessesByName(currentProcess.ProcessName);
		bool flag = false;
		// The window is shown in normal mode unless the argument is "-s".
		flag = command != "-s";
		if (processesByName.Length == 1)
		{
			app.Run(new MainWindow(flag));
			return;
		}
		bool flag2 = false;
		for (int i = 0; i < processesByName.Length; i++)
		{
			if (processesByName[i].Id == currentProcess.Id)
			{
				continue;
			}
			// Instances in other sessions are ignored. A new window starts only if every other
			// instance belongs to a different session.
			if (processesByName[i].SessionId == currentProcess.SessionId)
			{
				ShowWindowAsync(processesByName[i].MainWindowHandle, 1);
				SetForegroundWindow(processesByName[i].MainWindowHandle);
				SetActiveWindow(processesByName[i].MainWindowHandle);
				flag2 = false;
				break;
			}
			flag2 = true;
		}
		if (flag2)
		{
			app.Run(new MainWindow(flag));
		}
	}

	protected override void OnStartup(StartupEventArgs e)
	{
		base.OnStartup(e);
	}

	private static bool CheckGuestAccount()
	{
		// Guest accounts get false from Main, so the program exits with no effect.
		bool result = false;
		if (new System.Security.Principal.WindowsIdentity(System.Security.Principal.WindowsIdentity.GetCurrent().Token).IsGuest)
		{
			result = true;
		}
		return result;
	}

	private static bool DoShutdownAndUpdate()
	{
		// This returns true only when a security-update reboot notification time is stored and
		// "now" is later than that time minus 1 day and 15 hours. For example, a stored
		// "2020-05-10 12:00:00" gives 2020-05-08 21:00:00. A missing key, a missing value, or a
		// value that cannot be parsed returns false.
		RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Auto Update\\RebootRequired", writable: false);
		if (registryKey != null)
		{
			try
			{
				object value = registryKey.GetValue("SecurityUpdatesRebootRequiredNotificationTime");
				if (value != null)
				{
					// The stored value must look like "yyyy-M-d H:m:s". A missing time part
					// throws, and the catch turns that into false.
					string[] array = value.ToString().Split(' ');
					string[] array2 = array[0].Split('-');
					string[] array3 = array[1].Split(':');
					DateTime value2 = new DateTime(int.Parse(array2[0]), int.Parse(array2[1]), int.Parse(array2[2]), int.Parse(array3[0]), int.Parse(array3[1]), int.Parse(array3[2]));
					value2 = value2.AddDays(-1.0);
					value2 = value2.AddHours(-15.0);
					DateTime now = System.DateTime.Now;
					if (now.Ticks - value2.Ticks > 0)
					{
						return true;
					}
				}
			}
			catch (global::System.Exception)
			{
				return false;
			}
		}
		return false;
	}
}
