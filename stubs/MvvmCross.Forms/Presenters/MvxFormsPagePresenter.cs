// Stand-in for MvvmCross.Forms (not served here): presents view models as Forms pages on the
// application's MainPage: content pages, master-detail (root, master, detail), modals. The project's
// ExtendedMvxFormsPagePresenter adds popups on top of it.
using System;
using System.Linq;
using System.Threading.Tasks;
using MvvmCross.Exceptions;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Forms.Views;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Presenters
{
    /// <summary>
    /// Presents view models as Xamarin.Forms pages on the application's MainPage; this stub
    /// registers only content, master-detail and modal presentation, while MvvmCross.Forms also
    /// presents tabbed, carousel and navigation pages through their own presentation attributes.
    /// </summary>
    public class MvxFormsPagePresenter : MvxAttributeViewPresenter, IMvxFormsPagePresenter
    {
        public MvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter)
        {
            PlatformPresenter = platformPresenter;
        }

        public IMvxFormsViewPresenter PlatformPresenter { get; set; }

        public Application FormsApplication => PlatformPresenter.FormsApplication;

        public override void RegisterAttributeTypes()
        {
            AttributeTypesToActionsDictionary.Add(typeof(MvxContentPagePresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowContentPage(view, (MvxContentPagePresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => ClosePage(viewModel, (MvxPagePresentationAttribute)attribute),
            });
            AttributeTypesToActionsDictionary.Add(typeof(MvxMasterDetailPagePresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowMasterDetailPage(view, (MvxMasterDetailPagePresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => ClosePage(viewModel, (MvxPagePresentationAttribute)attribute),
            });
            AttributeTypesToActionsDictionary.Add(typeof(MvxModalPresentationAttribute), new MvxPresentationAttributeAction
            {
                ShowAction = (view, attribute, request) => ShowModal(view, (MvxModalPresentationAttribute)attribute, request),
                CloseAction = (viewModel, attribute) => ClosePage(viewModel, (MvxPagePresentationAttribute)attribute),
            });
        }

        /// <summary>
        /// A FlyoutPage without attribute is a master-detail root; any other page a content page.
        /// </summary>
        public override MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
        {
            MvxBasePresentationAttribute attribute;
            if (typeof(FlyoutPage).IsAssignableFrom(viewType))
            {
                attribute = new MvxMasterDetailPagePresentationAttribute(MasterDetailPosition.Root);
            }
            else if (typeof(Page).IsAssignableFrom(viewType))
            {
                attribute = new MvxContentPagePresentationAttribute();
            }
            else
            {
                throw new MvxException($"{viewType.FullName} is not a Forms page");
            }

            attribute.ViewType = viewType;
            attribute.ViewModelType = viewModelType;
            return attribute;
        }

        public virtual async Task<bool> ShowContentPage(Type view, MvxContentPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);

            var navigationPage = FindNavigationPage();
            if (attribute.NoHistory || navigationPage == null)
            {
                FormsApplication.MainPage = Wrap(page, attribute);
            }
            else
            {
                await navigationPage.PushAsync(page, attribute.Animated);
            }

            return true;
        }

        public virtual async Task<bool> ShowMasterDetailPage(Type view, MvxMasterDetailPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute);

            if (attribute.Position == MasterDetailPosition.Root)
            {
                if (!(page is FlyoutPage))
                {
                    throw new MvxException($"{view.Name} is shown as master-detail root but is not a FlyoutPage");
                }

                FormsApplication.MainPage = Wrap(page, attribute);
                return true;
            }

            var flyoutPage = FindFlyoutPage()
                             ?? throw new MvxException($"{view.Name} needs a master-detail root page to be shown in");

            if (attribute.Position == MasterDetailPosition.Master)
            {
                flyoutPage.Flyout = Wrap(page, attribute);
            }
            else if (!attribute.NoHistory && attribute.WrapInNavigationPage && flyoutPage.Detail is NavigationPage detailNavigation)
            {
                await detailNavigation.PushAsync(page, attribute.Animated);
            }
            else
            {
                flyoutPage.Detail = Wrap(page, attribute);
            }

            return true;
        }

        public virtual async Task<bool> ShowModal(Type view, MvxModalPresentationAttribute attribute, MvxViewModelRequest request)
        {
            var page = await CloseAndCreatePage(view, request, attribute, closeModal: false);
            await FormsApplication.MainPage.Navigation.PushModalAsync(Wrap(page, attribute), attribute.Animated);
            return true;
        }

        /// <summary>
        /// Finds the view model's page in the modal stack (topmost first), then in the main navigation
        /// stack, and pops or removes it. A page that is the root of its stack is not closed (false),
        /// except a modal on top, which is popped.
        /// </summary>
        public virtual async Task<bool> ClosePage(IMvxViewModel viewModel, MvxPagePresentationAttribute attribute)
        {
            var navigation = FormsApplication.MainPage?.Navigation;
            if (navigation == null)
            {
                return false;
            }

            var modals = navigation.ModalStack;
            for (var i = modals.Count - 1; i >= 0; i--)
            {
                var modal = modals[i];
                var isTop = i == modals.Count - 1;
                if (IsPageOf(modal, viewModel)
                    || (modal is NavigationPage modalNavigation && modalNavigation.Navigation.NavigationStack.Count == 1 && IsPageOf(modalNavigation.RootPage, viewModel)))
                {
                    if (!isTop)
                    {
                        return false;
                    }

                    await navigation.PopModalAsync(attribute.Animated);
                    return true;
                }

                if (modal is NavigationPage stacked && await RemoveFromNavigation(stacked, viewModel, attribute.Animated))
                {
                    return true;
                }
            }

            var navigationPage = FindNavigationPage();
            return navigationPage != null && await RemoveFromNavigation(navigationPage, viewModel, attribute.Animated);
        }

        /// <summary>
        /// Closes open modals and platform views, brings the Forms host to the front, and creates the
        /// page with its view model set (the request's instance, or one loaded for it).
        /// </summary>
        protected async Task<Page> CloseAndCreatePage(Type view, MvxViewModelRequest request, MvxPagePresentationAttribute attribute,
            bool closeModal = true, bool closePlatformViews = true, bool showPlatformViews = true)
        {
            if (closeModal)
            {
                await CloseAllModals(attribute.Animated);
            }

            if (closePlatformViews)
            {
                await PlatformPresenter.ClosePlatformViews();
            }

            if (showPlatformViews)
            {
                await PlatformPresenter.ShowPlatformHost();
            }

            return CreatePage(view, request);
        }

        protected virtual Page CreatePage(Type view, MvxViewModelRequest request)
        {
            var page = (Page)Activator.CreateInstance(view);
            if (page is IMvxPage mvxPage)
            {
                mvxPage.ViewModel = Mvx.IoCProvider.Resolve<IMvxViewModelLoader>().LoadViewModel(request, null);
            }

            return page;
        }

        protected async Task CloseAllModals(bool animated)
        {
            var navigation = FormsApplication.MainPage?.Navigation;
            while (navigation != null && navigation.ModalStack.Count > 0)
            {
                await navigation.PopModalAsync(animated);
            }
        }

        /// <summary>
        /// The FlyoutPage that is MainPage, or the current page of a MainPage NavigationPage.
        /// </summary>
        protected FlyoutPage FindFlyoutPage()
        {
            var mainPage = FormsApplication.MainPage;
            return mainPage as FlyoutPage ?? (mainPage as NavigationPage)?.CurrentPage as FlyoutPage;
        }

        /// <summary>
        /// The stack new pages are pushed onto: the Detail NavigationPage of a master-detail root,
        /// else a MainPage NavigationPage.
        /// </summary>
        protected NavigationPage FindNavigationPage()
        {
            var flyoutPage = FindFlyoutPage();
            if (flyoutPage != null)
            {
                return flyoutPage.Detail as NavigationPage;
            }

            return FormsApplication.MainPage as NavigationPage;
        }

        protected static Page Wrap(Page page, MvxPagePresentationAttribute attribute)
        {
            if (!attribute.WrapInNavigationPage)
            {
                return page;
            }

            // A Flyout must have a title, so the wrapper takes the page's.
            return new NavigationPage(page) { Title = page.Title, IconImageSource = page.IconImageSource };
        }

        private static bool IsPageOf(Page page, IMvxViewModel viewModel)
        {
            return page is IMvxPage mvxPage && ReferenceEquals(mvxPage.ViewModel, viewModel);
        }

        private static async Task<bool> RemoveFromNavigation(NavigationPage navigationPage, IMvxViewModel viewModel, bool animated)
        {
            var stack = navigationPage.Navigation.NavigationStack;
            var page = stack.FirstOrDefault(p => IsPageOf(p, viewModel));
            if (page == null || stack.Count == 1)
            {
                return false;
            }

            if (navigationPage.CurrentPage == page)
            {
                await navigationPage.PopAsync(animated);
            }
            else
            {
                navigationPage.Navigation.RemovePage(page);
            }

            return true;
        }
    }
}
