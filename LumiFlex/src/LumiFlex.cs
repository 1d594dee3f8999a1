/*
 * Exposes a sunlight-reading toggle to a QuickAccess host as a radio button whose state is kept in
 * the host's machine-wide registry key "SunlightReadingEnabled". Initialize builds the button,
 * sets it from the registry and registers it with the host, and ProcessMessage re-syncs it when
 * the host forwards message 32770. Flipping the button starts the helper executable or sends it a
 * window message on a worker thread, then stores the new state, with the host's loading animation
 * running meanwhile.
 */
using QuickAccess;
using System;
using System.Reflection;
using System.Threading.Tasks;
using TsDotNetLib;

namespace LumiFlex {
    public class LumiFlex : QuickAccess.IPlugin {
        private IQuickAccess _host;
        private int _pluginID;
        private string _pluginName;
        private string _pluginDescription;
        private RadioButton _radioBtn = null;

        #region Plugin 方法實作
        public int Initialize(IQuickAccess host, int pluginID) {
            this._host = host;
            this._pluginID = pluginID;


            // CheckLM defaults to 0, so a missing value shows the toggle off; any stored value of
            // 2 or more leaves the button's default state untouched.
            int status = TsDotNetLib.Registry.CheckLM(this._host.QuickAccessRegPath, "SunlightReadingEnabled", 0);

            _radioBtn = _host.CreateQaStyleRadioButton();
            if (status < 2) _radioBtn.IsChecked = (status == 1) ? true : false;
            _radioBtn.RadioChanged += new System.Windows.RoutedEventHandler(radioBtn_RadioChanged);
            this._host.SetPluginControllerUI(this._pluginID, this._radioBtn);
            return 0;
        }
        public int Release() {
            return 0;
        }
        public void ProcessMessage(IntPtr hwnd, uint msg, IntPtr wParam, IntPtr lParam) {
            if (msg == 32770u) {
                int status = TsDotNetLib.Registry.CheckLM(this._host.QuickAccessRegPath, "SunlightReadingEnabled", 0);
                if (status < 2) _radioBtn.IsChecked = (status == 1) ? true : false;
            }
        }
        /// <summary>
        /// Because this handler is async void, the outer catch is the only thing that stops an
        /// exception from escaping it.
        /// </summary>
        private async void radioBtn_RadioChanged(object sender, System.Windows.RoutedEventArgs e) {
            try {
                RadioButton radioButton = (RadioButton)sender;
                string option = radioButton.IsChecked ? "On" : "Off";
                _host.SendTrackEvent(option, "FunctionControl", "LumiFlex");
                _host.StartLoadingAnimation(this._pluginID);
                // The checked state is copied on the UI thread so the worker thread never reads
                // the control directly.
                int state = radioButton.IsChecked ? 1 : 0;
                bool rslt = false;
                Task<bool> bBlindLightTask = Task.Run(() => {
                    try {
                        if (state == 0) {
                            rslt = TsDotNetLib.IPCMethods.SendCommandByWindowMessage("SUNLIGHTREADING", "Quick Access Sunlight Reading", 16u, 0u, 0);
                        }
                        else {
                            // Close only releases this process handle; the helper keeps running.
                            System.Diagnostics.Process process = System.Diagnostics.Process.Start(AppDomain.CurrentDomain.BaseDirectory + @"\plugins\LumiFlex\SunlightReading.exe");
                            process.Close();
                            rslt = true;
                        }
                        // The registry is written only when the branch above did not throw, so a
                        // failure leaves the stored state unchanged.
                        TsDotNetLib.Registry.SetValueLM(this._host.QuickAccessRegPath, "SunlightReadingEnabled", (uint)state);
                    } catch (Exception ex) {
                        // A failed start or close is logged, and the toggle goes back to the state
                        // that the helper is still in.
                        ePowerButton_NB.Log.LogWrite(this._host.Log, ePowerButton_NB.LogType.Error, nameof(radioBtn_RadioChanged), "An error occurred: " + ex.Message);
                        // The revert is marshalled through the Dispatcher because this code runs
                        // on a pool thread, and it is skipped once rslt is true.
                        if (!rslt) radioButton.Dispatcher.Invoke(() => radioButton.IsChecked = state == 0);
                    }
                    System.Threading.Thread.Sleep(100);
                    return rslt;
                });
                rslt = await bBlindLightTask;
                // The animation stops only when the awaited task completes; if the handler throws
                // before this line, it keeps running.
                _host.StopLoadingAnimation(this._pluginID);
            }
            catch (Exception ex){
                ePowerButton_NB.Log.LogWrite(this._host.Log, ePowerButton_NB.LogType.Error, MethodBase.GetCurrentMethod().Name, "An error occurred: " + ex.Message);
            }
        }
        #endregion

        #region Plugin 屬性實作
        public string PluginName {
            get {
                // Each get reloads the localized text from the host, so any value assigned through
                // the setter is replaced on the next read.
                this._pluginName = this._host.GetStringByKey(@"MUI_Sunlight");
                return _pluginName;
            }
            set {
                _pluginName = value;
            }
        }
        public string PluginDescription {
            get {
                this._pluginDescription = this._host.GetStringByKey(@"MUI_Sunlight_Info");
                return _pluginDescription;
            }
            set {
                _pluginDescription = value;
            }
        }
        public bool CanNotify {
            get { return false; }
        }
        /// <summary>
        /// This plugin sends no notifications, so values assigned here are discarded.
        /// </summary>
        public bool NotificationEnabled {
            get { return false; }
            set { }
        }
        #endregion



    }

}
