/*
 * Checks the app start, navigation that passes a parameter and returns a result, and the
 * view-model lifecycle, all wired through AppFixture.StartSetup. The start tests read the Forms
 * application's MainPage and its navigation stack. The formula test follows a popup page from
 * opening to saving. The lifecycle test counts property-change events. FailingOnce wraps the real
 * view dispatcher so the first page fails to show once.
 */
using System;
using System.Threading.Tasks;
using BrineVio.Core;
using BrineVio.Core.Models.Base;
using BrineVio.Core.ViewModels.Formula;
using BrineVio.Core.ViewModels.Projects;
using BrineVio.Core.ViewModels.UserAuth;
using BrineVio.Core.Views.Pages.Formula;
using BrineVio.Core.Views.Pages.UserAuth;
using BrineVio.Tests.Support;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.ViewModels;
using MvvmCross.Views;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xunit;

namespace BrineVio.Tests.App
{
    /// <summary>
    /// The app start, navigation with parameter and result, and the view-model lifecycle, wired by the app's Setup.
    /// </summary>
    public class StartAndNavigationTests
    {
        [Fact]
        public void ASecondStartKeepsTheFirstPage() => AppFixture.Run(async () =>
        {
            var setup = AppFixture.StartSetup();
            var start = Mvx.IoCProvider.Resolve<IMvxAppStart>();

            await start.StartAsync();
            var nav = (NavigationPage)setup.FormsApplication.MainPage;
            var first = nav.CurrentPage;
            // A second start must neither replace MainPage nor push another page.
            await start.StartAsync();

            Assert.Same(nav, setup.FormsApplication.MainPage);
            Assert.Same(first, Assert.Single(nav.Navigation.NavigationStack));
        });

        [Fact]
        public void StartTriesAgainAfterAFailedNavigation() => AppFixture.Run(async () =>
        {
            var setup = AppFixture.StartSetup();
            var ioc = Mvx.IoCProvider;
            var views = new FailingOnce(ioc.Resolve<IMvxViewDispatcher>());
            // This start is built on its own navigation service so that it can use the failing
            // dispatcher instead of the registered one.
            var nav = new MvxNavigationService(ioc.Resolve<IMvxViewModelLoader>(), views, ioc);
            var start = new ExtendedAppStart<LoginViewModel>(ioc.Resolve<IMvxApplication>(), nav);

            await Assert.ThrowsAsync<InvalidOperationException>(() => start.StartAsync());
            Assert.False(start.IsStarted);
            // A failed start leaves IsStarted false and sets no main page, so the next StartAsync
            // runs the whole start again.
            Assert.Null(setup.FormsApplication.MainPage);
            await start.StartAsync();

            Assert.True(start.IsStarted);
            Assert.IsType<LoginPage>(((NavigationPage)setup.FormsApplication.MainPage).CurrentPage);
        });

        [Fact]
        public void FormulaEditorGetsTheFormulaAndGivesBackTheResult() => AppFixture.Run(async () =>
        {
            AppFixture.StartSetup();
            var popups = PopupNavigation.Instance.PopupStack.Count;

            var pending = Mvx.IoCProvider.Resolve<IMvxNavigationService>()
                .Navigate<FormulaEditorViewModel, RefWrapper<string>, FormulaEditorViewModel.Result>(new RefWrapper<string>("2.5*4"));
            // The popup is already on the stack before pending is awaited. The editor works out
            // 2.5*4 = 10 from the parameter, and the result stays pending until Save.
            var page = Assert.IsType<FormulaEditorPage>(PopupNavigation.Instance.PopupStack[popups]);
            Assert.Equal(10m, page.ViewModel.FormulaResult);
            Assert.False(pending.IsCompleted);
            page.ViewModel.SaveCommand.Execute(null);
            var result = await pending;

            // The saved formula comes back reformatted with three decimals and spaces around the
            // operator, and the popup is removed.
            Assert.Equal("2.500 * 4.000", result.Formula);
            Assert.Equal(10m, result.Value);
            Assert.Equal(popups, PopupNavigation.Instance.PopupStack.Count);
        });

        [Fact]
        public void PostInitializeRunsOnceOnFirstAppearing() => AppFixture.Run(async () =>
        {
            AppFixture.StartSetup();
            var vm = Mvx.IoCProvider.IoCConstruct<ProjectListViewModel>();
            var loads = 0;
            // Only changes to ProjectsList are counted, so the second ViewAppearing must leave
            // loads at 1.
            vm.PropertyChanged += (s, e) => loads += e.PropertyName == nameof(vm.ProjectsList) ? 1 : 0;

            vm.ViewAppearing();
            vm.ViewAppearing();
            await AppFixture.Until(() => !vm.IsBusy);

            Assert.Equal(1, loads);
            Assert.NotNull(vm.ProjectsList);
        });

        /// <summary>The view side fails to show the first page once, as when the screen is not ready.</summary>
        private sealed class FailingOnce : IMvxViewDispatcher
        {
            private readonly IMvxViewDispatcher _views;
            private bool _failed;

            public FailingOnce(IMvxViewDispatcher views) => _views = views;

            /// <summary>
            /// The first call only sets _failed and throws. Every later call goes to the wrapped
            /// dispatcher.
            /// </summary>
            public Task<bool> ShowViewModel(MvxViewModelRequest request)
            {
                if (_failed)
                {
                    return _views.ShowViewModel(request);
                }
                _failed = true;
                throw new InvalidOperationException("no screen");
            }

            public Task<bool> CloseViewModel(IMvxViewModel viewModel) => _views.CloseViewModel(viewModel);
        }
    }
}
