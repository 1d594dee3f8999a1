// Stand-in for the plug-in contract of the Quick Access host program (not rebuilt): the members
// that LumiFlex implements and calls, and the host's toggle control.
using System;
using System.Windows;
using System.Windows.Controls;
using ePowerButton_NB;

namespace QuickAccess;

public interface IPlugin
{
	string PluginName { get; set; }

	string PluginDescription { get; set; }

	bool CanNotify { get; }

	bool NotificationEnabled { get; set; }

	int Initialize(IQuickAccess host, int pluginID);

	int Release();

	void ProcessMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam);
}

public interface IQuickAccess
{
	string QuickAccessRegPath { get; }

	Log Log { get; }

	RadioButton CreateQaStyleRadioButton();

	void SetPluginControllerUI(int pluginID, UIElement controller);

	void SendTrackEvent(string action, string category, string label);

	void StartLoadingAnimation(int pluginID);

	void StopLoadingAnimation(int pluginID);

	string GetStringByKey(string key);
}

/// <summary>
/// The host's on/off toggle: a click flips IsChecked and raises RadioChanged; setting IsChecked
/// in code raises nothing.
/// </summary>
public class RadioButton : Button
{
	private bool _isChecked;

	public event RoutedEventHandler RadioChanged;

	public RadioButton()
	{
		IsChecked = false;
	}

	public bool IsChecked
	{
		get => _isChecked;
		set
		{
			_isChecked = value;
			Content = value ? "On" : "Off";
		}
	}

	protected override void OnClick()
	{
		base.OnClick();
		IsChecked = !IsChecked;
		RadioChanged?.Invoke(this, new RoutedEventArgs());
	}
}
