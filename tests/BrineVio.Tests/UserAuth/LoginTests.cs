using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using BrineVio.Core;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.API;
using BrineVio.Core.Models.Dialogs;
using BrineVio.Core.Services.API;
using BrineVio.Core.Services.UserAuth;
using BrineVio.Core.ViewModels.Main;
using BrineVio.Core.ViewModels.UserAuth;
using BrineVio.Tests.Support;
using MvvmCross.Commands;
using MvvmCross.IoC;
using MvvmCross.ViewModels;
using Xunit;

namespace BrineVio.Tests.UserAuth
{
    /// <summary>Login through LoginViewModel against the login and licence servers, and what a passed login leaves for the start.</summary>
    public class LoginTests : IDisposable
    {
        private sealed class Dialogs : IExtendedUserDialogs
        {
            public List<string> Toasts { get; } = new List<string>();

            public IDisposable Toast(ToastConfig config)
            {
                Toasts.Add(config.Message);
                return null;
            }

            public IDisposable Alert(string message, string title = null, string okText = null) => throw new NotSupportedException();
            public IDisposable Alert(AlertConfig config) => throw new NotSupportedException();
            public Task AlertAsync(string message, string title = null, string okText = null, CancellationToken? cancelToken = null) => throw new NotSupportedException();
            public IDisposable Confirm(ConfirmConfig config) => throw new NotSupportedException();
            public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null, CancellationToken? cancelToken = null) => throw new NotSupportedException();
            public Task<bool> ConfirmAsync(ConfirmConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
            public Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = null) => throw new NotSupportedException();
            public IDisposable ActionSheet(ActionSheetConfig config) => throw new NotSupportedException();
            public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons) => throw new NotSupportedException();
            public void ShowLoading(string title = null, MaskType? maskType = null) => throw new NotSupportedException();
            public void HideLoading() => throw new NotSupportedException();
        }

        private readonly string _data = Repo.TempFolder();
        private readonly StandInProcess _server;
        private readonly Dialogs _dialogs = new Dialogs();

        public LoginTests()
        {
            var users = Path.Combine(_data, "users.json");
            File.WriteAllText(users, "[{\"user\":\"anna\",\"password\":\"geheim\",\"adrNr\":4711,\"guid\":[\"" + Guid.NewGuid()
                + "\"],\"name\":\"Berg\",\"prename\":\"Anna\",\"domains\":[\"Sued\",\"Nord\"]}]");
            _server = StandInProcess.Servers("--users", users);
        }

        public void Dispose() => _server.Dispose();

        private IMvxIoCProvider Start() => UserAuthSpeechApp.Start(_data, UserAuthSpeechApp.Hosts(_server.BaseUrl), _dialogs);

        private async Task<LoginViewModel> LogIn(string login, string password)
        {
            var vm = Start().IoCConstruct<LoginViewModel>();
            vm.Login = login;
            vm.Password = password;
            await ((MvxAsyncCommand)vm.LogInCommand).ExecuteAsync();
            return vm;
        }

        [Fact]
        public async Task WrongPasswordShowsTheServersMessage()
        {
            var vm = await LogIn("anna", "falsch");

            Assert.Equal(new[] { string.Format(vm.Resources["LoginPageErrorCannotLogIn"], "Benutzername oder Passwort ist falsch.") }, _dialogs.Toasts);
            Assert.False(vm.IsBusy);
        }

        [Fact]
        public async Task RightCredentialsAreRefusedForWantOfALicence()
        {
            var vm = await LogIn("anna", "geheim");

            Assert.Equal(new[] { string.Format(vm.Resources["LoginPageErrorCannotLogIn"], vm.Resources["UserAuthServiceErrorNoLicense"]) }, _dialogs.Toasts);
            Assert.False(Start().Resolve<IUserAuthService>().IsAuthenticated);
        }

        [Fact]
        public async Task AnEmptyFieldIsReportedWithoutAskingTheServer()
        {
            var vm = await LogIn("", "geheim");
            await LogIn("anna", "");

            Assert.Equal(new[] { vm.Resources["LoginPageErrorEmptyLogin"], vm.Resources["LoginPageErrorEmptyPassword"] }, _dialogs.Toasts);
        }

        [Fact]
        public async Task AStoredUserStartsAtTheMainPage()
        {
            var ioc = Start();
            Assert.IsType<ExtendedAppStart<LoginViewModel>>(ioc.Resolve<IMvxAppStart>());
            var answer = await ioc.Resolve<IApiService>().LogInAsync(new LoginRequestModel("anna", "geheim"));
            var settings = ioc.Resolve<ISettingsAdapter>();

            settings.SaveUserInformation("anna", "geheim", answer, answer.Data.Domains[1]);

            Assert.True(ioc.Resolve<IUserAuthService>().IsAuthenticated);
            ioc = Start();
            settings = ioc.Resolve<ISettingsAdapter>();
            Assert.Equal(("anna", "Anna Berg", "Nord", "4711"), (settings.UserId, settings.UserFullName, settings.SeldenorDomain, settings.SeldenorAdrNr));
            Assert.IsType<ExtendedAppStart<MainViewModel>>(ioc.Resolve<IMvxAppStart>());
        }

        [Fact]
        public async Task ALoginNotKeptIsForgottenAtTheNextStart()
        {
            var ioc = Start();
            var answer = await ioc.Resolve<IApiService>().LogInAsync(new LoginRequestModel("anna", "geheim"));
            var settings = ioc.Resolve<ISettingsAdapter>();
            settings.UsePermanentSettings = false;

            settings.SaveUserInformation("anna", "geheim", answer, answer.Data.Domains[0]);

            Assert.True(ioc.Resolve<IUserAuthService>().IsAuthenticated);
            Assert.IsType<ExtendedAppStart<LoginViewModel>>(Start().Resolve<IMvxAppStart>());
        }
    }
}
