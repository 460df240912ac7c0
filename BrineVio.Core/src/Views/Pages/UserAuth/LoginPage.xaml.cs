/*
 * Login page that keeps the form within the screen width and moves keyboard completion from the
 * login field to the password field, then to the view model's log-in command.
 */
using System;
using Seldenor.FormsKit;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using BrineVio.Core.ViewModels.UserAuth;
using Xamarin.Forms;

namespace BrineVio.Core.Views.Pages.UserAuth
{
    [MvxContentPagePresentation(NoHistory = true)]
    public partial class LoginPage : MvxContentPage<LoginViewModel>
    {
        public LoginPage()
        {
            InitializeComponent();
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            // Leaves 24 units of margin and caps the form at 320, so width 300 gives 276 and width
            // 400 gives 320.
            gridLoginForm.WidthRequest = Math.Min(width - 24, 320);
            base.OnSizeAllocated(width, height);
        }

        public void Handle_LoginCompleted(object sender, EventArgs e)
        {
            entryPassword.Focus();
        }

        void Handle_PasswordCompleted(object sender, EventArgs e)
        {
            // The command runs with a null parameter.
            ViewModel.LogInCommand.Execute(null);
        }
    }
}
