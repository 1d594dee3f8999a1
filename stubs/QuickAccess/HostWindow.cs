// Stand-in for the Quick Access host program (not rebuilt): one window that loads
// plugins\LumiFlex\LumiFlex.dll, starts the plug-in and shows what it hands back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using ePowerButton_NB;

namespace QuickAccess;

public class HostWindow : Window, IQuickAccess
{
	private static readonly Dictionary<string, string> Strings = new Dictionary<string, string>
	{
		{ "MUI_Sunlight", "Sunlight Reading" },
		{ "MUI_Sunlight_Info", "Makes the screen easier to read in bright sunlight." }
	};

	private readonly IPlugin _plugin;

	private readonly StackPanel _panel = new StackPanel { Margin = new Thickness(12) };

	[STAThread]
	public static void Main()
	{
		new Application().Run(new HostWindow());
	}

	public HostWindow()
	{
		Title = "Quick Access";
		SizeToContent = SizeToContent.WidthAndHeight;
		Content = _panel;
		string folder = AppDomain.CurrentDomain.BaseDirectory;
		Log = new Log(folder + "QuickAccess.log", "QuickAccess");
		Assembly assembly = Assembly.LoadFrom(folder + @"plugins\LumiFlex\LumiFlex.dll");
		_plugin = (IPlugin)Activator.CreateInstance(assembly.GetTypes().First(type => typeof(IPlugin).IsAssignableFrom(type)));
		_plugin.Initialize(this, 1);
		_panel.Children.Insert(0, new TextBlock { Text = _plugin.PluginName, FontWeight = FontWeights.Bold });
		_panel.Children.Insert(1, new TextBlock { Text = _plugin.PluginDescription });
		// 32770 (WM_APP + 2) asks the plug-in to re-sync each time the panel comes up.
		Activated += (sender, e) => _plugin.ProcessMessage(new WindowInteropHelper(this).Handle, 32770, IntPtr.Zero, IntPtr.Zero);
		Closed += (sender, e) =>
		{
			_plugin.Release();
			Log.Close();
		};
	}

	public string QuickAccessRegPath => @"SOFTWARE\OEM\Quick Access";

	public Log Log { get; }

	public RadioButton CreateQaStyleRadioButton() => new RadioButton();

	public void SetPluginControllerUI(int pluginID, UIElement controller) => _panel.Children.Add(controller);

	// Stands in for the analytics service: the event goes to the host's log.
	public void SendTrackEvent(string action, string category, string label) => Log.LogWrite(Log, LogType.Info, "SendTrackEvent", category + " | " + label + " | " + action);

	public void StartLoadingAnimation(int pluginID) => Mouse.OverrideCursor = Cursors.Wait;

	public void StopLoadingAnimation(int pluginID) => Mouse.OverrideCursor = null;

	public string GetStringByKey(string key) => Strings[key];
}
