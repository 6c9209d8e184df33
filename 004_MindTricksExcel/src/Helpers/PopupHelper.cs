/*
 * Shows a WPF window on a new STA thread that runs its own dispatcher loop. Closing the window
 * shuts that loop down, which ends the thread, and then runs onCloseAction on that thread.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace Mind.Tricks.Excel.Helpers
{
    public static class PopupHelper
    {
        public static void ShowPopup(
            Func<Window> getWindow,
            Func<bool> canShow,
            Action onCloseAction = null)
        {
            var thread = new Thread(() =>
            {
                // canShow and getWindow both run on the new thread; when canShow returns false, no
                // window is created.
                if (!canShow.Invoke())
                    return;
                var window = getWindow.Invoke();
                window.Closed += (sender, e) =>
                {
                    window.Dispatcher.InvokeShutdown();
                    onCloseAction?.Invoke();
                };
                window.Show();
                Dispatcher.Run();
            });

            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        public static void ShowPopup(Func<Window> getWindow, Action onCloseAction = null)
        {
            ShowPopup(getWindow, () => true, onCloseAction);
        }
    }
}
