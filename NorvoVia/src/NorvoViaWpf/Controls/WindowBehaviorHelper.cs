using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace NorvoVia.Controls
{
    /// <summary>
    /// 无边框窗口最大化时限制在工作区内（不遮住任务栏）；窗口句柄创建后才挂接
    /// </summary>
    public class WindowBehaviorHelper
    {
        private const int WM_GETMINMAXINFO = 0x0024;
        private const int MONITOR_DEFAULTTONEAREST = 2;
        private readonly Window mWindow;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT { public int x, y; }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT { public int left, top, right, bottom; }

        [StructLayout(LayoutKind.Sequential)]
        private struct MINMAXINFO { public POINT ptReserved, ptMaxSize, ptMaxPosition, ptMinTrackSize, ptMaxTrackSize; }

        [StructLayout(LayoutKind.Sequential)]
        private class MONITORINFO
        {
            public int cbSize = Marshal.SizeOf(typeof(MONITORINFO));
            public RECT rcMonitor, rcWork;
            public int dwFlags;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromWindow(IntPtr hwnd, int flags);
        [DllImport("user32.dll")]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, [In, Out] MONITORINFO info);

        public WindowBehaviorHelper(Window window)
        {
            mWindow = window;
        }

        public void RepairBehavior()
        {
            IntPtr handle = new WindowInteropHelper(mWindow).Handle;
            if (handle != IntPtr.Zero)
                HwndSource.FromHwnd(handle).AddHook(WndProc);
            else
                mWindow.SourceInitialized += (s, e) => RepairBehavior();
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            MONITORINFO info = new MONITORINFO();
            if (msg == WM_GETMINMAXINFO && GetMonitorInfo(MonitorFromWindow(hwnd, MONITOR_DEFAULTTONEAREST), info))
            {
                MINMAXINFO mmi = (MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(MINMAXINFO));
                mmi.ptMaxPosition.x = info.rcWork.left - info.rcMonitor.left;
                mmi.ptMaxPosition.y = info.rcWork.top - info.rcMonitor.top;
                mmi.ptMaxSize.x = info.rcWork.right - info.rcWork.left;
                mmi.ptMaxSize.y = info.rcWork.bottom - info.rcWork.top;
                Marshal.StructureToPtr(mmi, lParam, true);
            }
            return IntPtr.Zero;
        }
    }
}
