/*
 * Shows an error toast for 2.5 seconds through Acr.UserDialogs, with white text on an opaque
 * background of RGB 183, 28, 28.
 */
using System;
using System.Drawing;
using Acr.UserDialogs;

namespace BrineVio.Core.Helpers
{
    public static class UserDialogsExtensions
    {
        public static void ErrorToast(this IUserDialogs self, string message)
        {
            self.Toast(new ToastConfig(message)
            {
                Duration = TimeSpan.FromSeconds(2.5),
                MessageTextColor = Color.White,
                BackgroundColor = Color.FromArgb(183, 28, 28)
            });
        }
    }
}
