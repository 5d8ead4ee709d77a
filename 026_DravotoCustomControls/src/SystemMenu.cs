using System;
using System.Runtime.InteropServices;

namespace Dravoto.CustomControls
{
    /// <summary>
    /// The native system menu of a window: enables its items and shows it at a screen point.
    /// </summary>
    internal class SystemMenu
    {
        private const uint SC_SIZE = 0xF000;
        private const uint SC_MOVE = 0xF010;
        private const uint SC_MINIMIZE = 0xF020;
        private const uint SC_MAXIMIZE = 0xF030;
        private const uint SC_RESTORE = 0xF120;
        private const uint MF_BYCOMMAND = 0x0;
        private const uint MF_ENABLED = 0x0;
        private const uint MF_GRAYED = 0x1;
        private const uint TPM_RETURNCMD = 0x100;
        private const uint WM_SYSCOMMAND = 0x112;

        private readonly IntPtr _menu;

        [DllImport("user32.dll")]
        private static extern IntPtr GetSystemMenu(IntPtr hWnd, bool bRevert);

        [DllImport("user32.dll")]
        private static extern bool EnableMenuItem(IntPtr hMenu, uint uIDEnableItem, uint uEnable);

        [DllImport("user32.dll")]
        private static extern int TrackPopupMenu(IntPtr hMenu, uint uFlags, int x, int y, int nReserved, IntPtr hWnd, IntPtr prcRect);

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

        public SystemMenu(IntPtr hwnd)
        {
            _menu = GetSystemMenu(hwnd, false);
        }

        public void EnableMoveItem(bool enable) { Enable(SC_MOVE, enable); }
        public void EnableSizeItem(bool enable) { Enable(SC_SIZE, enable); }
        public void EnableMaxItem(bool enable) { Enable(SC_MAXIMIZE, enable); }
        public void EnableMinItem(bool enable) { Enable(SC_MINIMIZE, enable); }
        public void EnableRestoreItem(bool enable) { Enable(SC_RESTORE, enable); }

        /// <summary>
        /// Shows the menu at the screen point and sends the chosen command to the window.
        /// </summary>
        public void Show(IntPtr hwnd, int x, int y)
        {
            int command = TrackPopupMenu(_menu, TPM_RETURNCMD, x, y, 0, hwnd, IntPtr.Zero);
            if (command != 0)
                PostMessage(hwnd, WM_SYSCOMMAND, new IntPtr(command), IntPtr.Zero);
        }

        private void Enable(uint item, bool enable)
        {
            EnableMenuItem(_menu, item, MF_BYCOMMAND | (enable ? MF_ENABLED : MF_GRAYED));
        }
    }
}
