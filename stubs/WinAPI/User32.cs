// Stand-in for the user32.dll functions the Framework calls to reach a screen DC
// (GetDesktopWindow, GetDC, ReleaseDC). Managed code: a DC is a record of the font selected into
// it, which the Gdi32 stand-in measures with System.Drawing.
using System;
using System.Collections.Generic;

namespace NORLETEC.Framework.WinAPI
{
    internal static class User32
    {
        private static readonly IntPtr DesktopWindow = new IntPtr(0x10010);
        private static readonly object _lock = new object();
        private static readonly Dictionary<IntPtr, DeviceContext> _dcs = new Dictionary<IntPtr, DeviceContext>();
        private static long _nextHandle = 0x20000;

        internal class DeviceContext
        {
            public IntPtr SelectedFont;
        }

        public static IntPtr GetDesktopWindow()
        {
            return DesktopWindow;
        }

        /// <summary>Returns a new DC for the window, with no font selected.</summary>
        public static IntPtr GetDC(IntPtr hWnd)
        {
            lock (_lock)
            {
                IntPtr handle = new IntPtr(++_nextHandle);
                _dcs[handle] = new DeviceContext();
                return handle;
            }
        }

        /// <summary>Releases a DC from GetDC; returns 1 when released, 0 otherwise.</summary>
        public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
        {
            lock (_lock)
            {
                return _dcs.Remove(hDC) ? 1 : 0;
            }
        }

        internal static DeviceContext GetDeviceContext(IntPtr hDC)
        {
            lock (_lock)
            {
                DeviceContext dc;
                return _dcs.TryGetValue(hDC, out dc) ? dc : null;
            }
        }
    }
}
