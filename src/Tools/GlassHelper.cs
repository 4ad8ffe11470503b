using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace BraveRel.Tools
{
    /// <summary>
    /// Extends the desktop window manager's glass frame into a window's client area.
    /// </summary>
    public static class GlassHelper
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct MARGINS
        {
            public int cxLeftWidth;
            public int cxRightWidth;
            public int cyTopHeight;
            public int cyBottomHeight;
        }

        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern void DwmExtendFrameIntoClientArea(IntPtr hwnd, ref MARGINS margins);

        [DllImport("dwmapi.dll", PreserveSig = false)]
        private static extern bool DwmIsCompositionEnabled();

        /// <summary>
        /// A margin of -1 extends the glass over the whole window. Returns false where glass is
        /// not available (no dwmapi.dll, composition off, or no window handle yet).
        /// </summary>
        public static bool ExtendGlassFrame(Window window, Thickness margin)
        {
            try
            {
                IntPtr hwnd = new WindowInteropHelper(window).Handle;
                if (hwnd == IntPtr.Zero || !DwmIsCompositionEnabled())
                {
                    return false;
                }

                // The window and its surface must be transparent for the glass to show through.
                window.Background = Brushes.Transparent;
                HwndSource.FromHwnd(hwnd).CompositionTarget.BackgroundColor = Colors.Transparent;

                MARGINS margins = new MARGINS();
                margins.cxLeftWidth = (int)margin.Left;
                margins.cxRightWidth = (int)margin.Right;
                margins.cyTopHeight = (int)margin.Top;
                margins.cyBottomHeight = (int)margin.Bottom;
                DwmExtendFrameIntoClientArea(hwnd, ref margins);
                return true;
            }
            catch (DllNotFoundException)
            {
                return false;
            }
        }
    }
}
