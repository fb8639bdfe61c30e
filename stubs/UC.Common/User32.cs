// Stand-in for the Windows desktop's window calls, which these machines lack: no window is ever
// found (IntPtr.Zero), and showing one does nothing.
using System;

namespace UC.Common.Windows.Native
{
    public static class User32
    {
        public static IntPtr FindWindow(string className, string windowName)
        {
            return IntPtr.Zero;
        }

        public static bool ShowWindow(IntPtr hwnd, int command)
        {
            return false;
        }
    }
}
