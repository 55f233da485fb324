/*
 * Stops a window's taskbar button from flashing through the native FlashWindowEx call, filling its
 * FLASHWINFO with the window handle and the stop flag.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace VideoDownloader.Tools
{
    public static class TaskbarWindowTools
    {
        private const uint FLASHW_STOP = 0;

        /// <summary>
        /// Sequential layout keeps the fields in the order and sizes the native structure expects.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// Stops the taskbar button of window from flashing; does nothing where that cannot be done.
        /// </summary>
        public static void StopWindowFlashing(Window window)
        {
            // Every exception is swallowed and the call's return value is ignored, so this never
            // reports failure.
            try
            {
                var info = new FLASHWINFO
                {
                    hwnd = new WindowInteropHelper(window).Handle,
                    dwFlags = FLASHW_STOP
                };
                // The native call reads cbSize to know the structure's size. uCount and dwTimeout
                // stay zero.
                info.cbSize = (uint) Marshal.SizeOf(info);
                FlashWindowEx(ref info);
            }
            catch (Exception)
            {
            }
        }
    }
}
