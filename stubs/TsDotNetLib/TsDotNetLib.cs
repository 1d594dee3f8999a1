// Stand-in for the maker's TsDotNetLib library: only the members that LumiFlex calls.
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace TsDotNetLib
{
    public static class Registry
    {
        /// <summary>The DWORD value name under HKEY_LOCAL_MACHINE\path, or defaultValue when the key or value is absent.</summary>
        public static int CheckLM(string path, string name, int defaultValue)
        {
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path, false))
            {
                return key?.GetValue(name) is int value ? value : defaultValue;
            }
        }

        public static void SetValueLM(string path, string name, uint value)
        {
            using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(path))
            {
                key.SetValue(name, unchecked((int)value), RegistryValueKind.DWord);
            }
        }
    }

    public static class IPCMethods
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        /// <summary>Sends msg to the top-level window of that class and title; false when there is none.</summary>
        public static bool SendCommandByWindowMessage(string className, string windowName, uint msg, uint wParam, int lParam)
        {
            IntPtr hWnd = FindWindow(className, windowName);
            if (hWnd == IntPtr.Zero)
                return false;
            SendMessage(hWnd, msg, (IntPtr)wParam, (IntPtr)lParam);
            return true;
        }
    }
}
