/*
 * Shows a WinForms form above non-topmost windows without taking focus from the active window.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace dk.dalvilix.Util
{
    public class WindowUtil
    {
        private const int SW_SHOWNOACTIVATE = 4;
        private const int HWND_TOPMOST = -1;
        private const uint SWP_NOACTIVATE = 0x0010;

        [DllImport("user32.dll", EntryPoint = "SetWindowPos")]
        static extern bool SetWindowPos(IntPtr hWnd,
 IntPtr hWndInsertAfter, int X, int Y, int cx, int cy, uint uFlags);
        [DllImport("user32.dll", EntryPoint = "ShowWindow")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        public static void ShowInactiveTopmost(Form frm)
        {
            ShowWindow(frm.Handle, SW_SHOWNOACTIVATE);
            // Re-applies the form's own bounds while moving it into the topmost z-order;
            // SWP_NOACTIVATE keeps this step from activating it as well.
            SetWindowPos(frm.Handle, new IntPtr(HWND_TOPMOST),
            frm.Left, frm.Top, frm.Width, frm.Height,
            SWP_NOACTIVATE);
        }

    }
}
