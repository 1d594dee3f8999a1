using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace ePowerButton_NB;

/// <summary>
/// The power-button window: one button for each action of App.ACTIONSTATE.
/// </summary>
public class MainWindow : Window
{
	public MainWindow(bool showWindow)
	{
		Title = App.WindowTitle;
		SizeToContent = SizeToContent.WidthAndHeight;
		ResizeMode = ResizeMode.NoResize;
		StackPanel panel = new StackPanel { Margin = new Thickness(8) };
		AddButton(panel, "Lock", () => Win32Methods.LockWorkStation());
		AddButton(panel, "Sleep", () => App.RunCommand("1"));
		AddButton(panel, "Hibernate", () => App.RunCommand("2"));
		AddButton(panel, "Restart", () => Win32Methods.DoExitWin(Win32Methods.EWX_REBOOT));
		AddButton(panel, "Shutdown", () => App.RunCommand("3"));
		AddButton(panel, "Turn Display Off", () => App.RunCommand("4"));
		Content = panel;
		// "-s": Application.Run shows the window once, so it starts minimized and hides itself
		// when loaded; its handle stays, so FindWindow and message 32769 still reach it.
		if (!showWindow)
		{
			ShowInTaskbar = false;
			ShowActivated = false;
			WindowState = WindowState.Minimized;
			Loaded += (sender, e) => Hide();
		}
	}

	private static void AddButton(Panel panel, string text, Action action)
	{
		Button button = new Button { Content = text, Margin = new Thickness(4), Padding = new Thickness(16, 4, 16, 4) };
		button.Click += (sender, e) => action();
		panel.Children.Add(button);
	}

	protected override void OnSourceInitialized(EventArgs e)
	{
		base.OnSourceInitialized(e);
		HwndSource.FromHwnd(new WindowInteropHelper(this).Handle).AddHook(WndProc);
	}

	private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
	{
		// A later bare run sends 32769 (WM_APP + 1): the window comes to the front.
		if (msg == 32769)
		{
			ShowInTaskbar = true;
			Show();
			WindowState = WindowState.Normal;
			Activate();
			handled = true;
		}
		return IntPtr.Zero;
	}
}
