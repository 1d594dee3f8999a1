/*
 * Decides at start-up whether to run a power action from the command line, wake an instance that
 * is already running, or open the app's main window. Main builds the window title from an optional
 * registry value and looks for a window with that title. apprun_check then keeps one running
 * instance per logon session. RunCommand maps the strings "1" to "4" to sleep, hibernate, shutdown
 * and a display message. Its shutdown path asks DoShutdownAndUpdate whether to leave out the
 * hybrid flag.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Windows;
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
			string manufacturerName = "Alririo";
			string title = " Power Button";
			// A missing key keeps the default manufacturer name.
			RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\OEM\\Quick Access", writable: false);
			if (registryKey != null)
			{
				try
				{
					// If the value is absent, ToString on null throws, and the empty catch keeps
					// the default name.
					manufacturerName = registryKey.GetValue("Manufacturer_Name").ToString();
				}
				catch
				{
				}
				registryKey.Close();
			}
			// A fixed en-US culture without user overrides makes the casing independent of the
			// user's locale. ToTitleCase capitalises each word's first letter and lowercases the
			// rest, except words that are all capitals. The result goes in front of the title,
			// which starts with a space.
			title = new CultureInfo("en-US", useUserOverride: false).TextInfo.ToTitleCase(manufacturerName) + title;
			WindowTitle = title;
			// FindWindow returns 0 when no window has this exact title, so a positive handle means
			// an instance is already running.
			int hWnd = FindWindow(null, title);
			if (hWnd > 0)
			{
				// While an instance is running, command-line actions are dropped; a plain start
				// instead sends message 32769 to that window.
				if (args.Length != 0)
				{
					return;
				}
				SendMessage(hWnd, 32769, 0, 0);
			}
			else if (args.Length != 0)
			{
				// Runs the action before any window exists. "-s" matches no action and only leads
				// to a hidden window start below.
				RunCommand(args[0]);
				if (args[0] == "-s")
				{
					apprun_check(args[0]);
				}
			}
			else
			{
				// Any string other than "-s" gives a visible window.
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
			System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Suspend, force: true, disableWakeEvent: false);
		}
		else if (command == "2")
		{
			System.Windows.Forms.Application.SetSuspendState(System.Windows.Forms.PowerState.Hibernate, force: true, disableWakeEvent: false);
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
			SendMessage(-1, WM_SYSCOMMAND, SC_MONITORPOWER, 2);
		}
	}

	/// <summary>
	/// Starts the WPF app unless another process of the same name runs in this session; in that
	/// case the other process's main window is restored and brought to the front instead. Processes
	/// in other sessions don't count, so each logon session gets its own instance.
	/// </summary>
	protected static void apprun_check(string command)
	{
		App app = new App();
		app.InitializeComponent();
		Process currentProcess = Process.GetCurrentProcess();
		Process[] processesByName = Process.GetProcessesByName(currentProcess.ProcessName);
		bool showWindow = command != "-s";
		// The list includes this process, so a length of 1 means no other copy is running.
		if (processesByName.Length == 1)
		{
			app.Run(new MainWindow(showWindow));
			return;
		}
		bool startWindow = false;
		for (int i = 0; i < processesByName.Length; i++)
		{
			if (processesByName[i].Id == currentProcess.Id)
			{
				continue;
			}
			if (processesByName[i].SessionId == currentProcess.SessionId)
			{
				ShowWindowAsync(processesByName[i].MainWindowHandle, 1);
				SetForegroundWindow(processesByName[i].MainWindowHandle);
				SetActiveWindow(processesByName[i].MainWindowHandle);
				startWindow = false;
				break;
			}
			// Stays true only while every other copy seen so far is in another session; a match in
			// this session resets it and stops the loop.
			startWindow = true;
		}
		if (startWindow)
		{
			app.Run(new MainWindow(showWindow));
		}
	}

	protected override void OnStartup(StartupEventArgs e)
	{
		base.OnStartup(e);
	}

	private static bool CheckGuestAccount()
	{
		// True for a guest account; Main then exits with no effect.
		return new WindowsIdentity(WindowsIdentity.GetCurrent().Token).IsGuest;
	}

	private static bool DoShutdownAndUpdate()
	{
		// The key exists only while a reboot is pending; without it the result is false.
		RegistryKey registryKey = Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows\\CurrentVersion\\WindowsUpdate\\Auto Update\\RebootRequired", writable: false);
		if (registryKey != null)
		{
			try
			{
				object value = registryKey.GetValue("SecurityUpdatesRebootRequiredNotificationTime");
				if (value != null)
				{
					// Expects "year-month-day hour:minute:second". A missing part, a non-number or
					// an invalid date throws, and the method returns false.
					string[] parts = value.ToString().Split(' ');
					string[] date = parts[0].Split('-');
					string[] time = parts[1].Split(':');
					DateTime notificationTime = new DateTime(int.Parse(date[0]), int.Parse(date[1]), int.Parse(date[2]), int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[2]));
					// Moving the stored time back by 1 day and 15 hours gives true once less than
					// 39 hours remain before that time, or once it has passed. A time 40 hours
					// ahead gives false; one 10 hours ahead gives true.
					notificationTime = notificationTime.AddDays(-1.0);
					notificationTime = notificationTime.AddHours(-15.0);
					DateTime now = DateTime.Now;
					if (now.Ticks - notificationTime.Ticks > 0)
					{
						return true;
					}
				}
			}
			catch (Exception)
			{
				return false;
			}
		}
		return false;
	}
}
