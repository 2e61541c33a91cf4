/*
 * Extension that toggles a window between full screen and its previous layout each time a chosen
 * key is pressed. All state is static, so it serves one window at a time, and a later
 * RegisterFullScreen call points the toggle at the newer window.
 */
using System.Windows;
using System.Windows.Input;

namespace WpfPdfReader
{
    public static class WindowFullScreenHelper
    {
        static WindowState preWinState;
        static Rect preRestoreBounds;
        static WindowStyle preWinStyle;
        static bool isFullScreen = false;
        static Window ownerWindow;
        static Key theShortKey;

        public static void RegisterFullScreen(this Window theWindow, Key shortKey)
        {
            ownerWindow = theWindow;
            theShortKey = shortKey;
            theWindow.PreviewKeyDown += theWindow_PreviewKeyDown;
        }

        static void theWindow_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == theShortKey)
            {
                if (!isFullScreen)
                {
                    // RestoreBounds is saved instead of Left and Top because it holds the
                    // normal-state bounds even when the window is maximized.
                    preWinState = ownerWindow.WindowState;
                    preRestoreBounds = ownerWindow.RestoreBounds;
                    preWinStyle = ownerWindow.WindowStyle;

                    // The state is set to Normal first, since Left, Top, Width and Height only
                    // place a window in that state; the sizes come from the primary screen in
                    // device-independent units.
                    ownerWindow.WindowState = WindowState.Normal;
                    ownerWindow.WindowStyle = WindowStyle.None;
                    ownerWindow.ResizeMode = ResizeMode.NoResize;
                    ownerWindow.Left = 0;
                    ownerWindow.Top = 0;
                    ownerWindow.Width = SystemParameters.PrimaryScreenWidth;
                    ownerWindow.Height = SystemParameters.PrimaryScreenHeight;
                    isFullScreen = true;
                }
                else
                {
                    ownerWindow.WindowState = preWinState;
                    ownerWindow.WindowStyle = preWinStyle;
                    // ResizeMode is not saved, so leaving full screen always sets CanResize.
                    ownerWindow.ResizeMode = ResizeMode.CanResize;
                    ownerWindow.Topmost = false;
                    ownerWindow.Left = preRestoreBounds.Left;
                    ownerWindow.Top = preRestoreBounds.Top;
                    ownerWindow.Width = preRestoreBounds.Width;
                    ownerWindow.Height = preRestoreBounds.Height;
                    isFullScreen = false;
                }
            }
        }
    }
}
