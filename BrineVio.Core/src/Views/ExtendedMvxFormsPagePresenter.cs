/*
 * Extends the MvvmCross Forms presenter with a popup presentation. RegisterAttributeTypes maps
 * MvxPopupPagePresentationAttribute to ShowPopupPage and ClosePopupPage.
 * CreatePresentationAttribute gives that attribute to view types derived from PopupPage, so those
 * views reach the popup actions. Showing creates the page through the base helper and pushes it
 * onto the popup stack of the main page's navigation. Closing pops either the top popup or one
 * page of a modal NavigationPage.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using MvvmCross;
using MvvmCross.Logging;
using MvvmCross.Forms.Presenters;
using MvvmCross.Forms.Presenters.Attributes;
using MvvmCross.Presenters;
using MvvmCross.Presenters.Attributes;
using MvvmCross.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace BrineVio.Core.Views
{
    /// <summary>
    /// Extended MvvmCross presenter.
    /// </summary>
    public class ExtendedMvxFormsPagePresenter : MvxFormsPagePresenter
    {
        public ExtendedMvxFormsPagePresenter(IMvxFormsViewPresenter platformPresenter)
            : base(platformPresenter)
        {
        }

        public override void RegisterAttributeTypes()
        {
            // Base registration comes first so the standard attribute mappings stay in place
            // beside the popup entry.
            base.RegisterAttributeTypes();

            AttributeTypesToActionsDictionary.Add(typeof(MvxPopupPagePresentationAttribute),
             new MvxPresentationAttributeAction
             {
                 ShowAction = (view, attribute, request) => ShowPopupPage(view, (MvxPopupPagePresentationAttribute)attribute, request),
                 CloseAction = (viewModel, attribute) => ClosePopupPage(viewModel, (MvxPopupPagePresentationAttribute)attribute)
             });
        }

        public override MvxBasePresentationAttribute CreatePresentationAttribute(Type viewModelType, Type viewType)
        {
            // IsSubclassOf is strict: a view declared exactly as PopupPage does not match, and
            // only types derived from it do.
            if (viewType.GetTypeInfo().IsSubclassOf(typeof(PopupPage)))
            {
                Mvx.IoCProvider.GetSingleton<ILoggerFactory>().CreateLogger<MvxBasePresentationAttribute>()
                  .LogTrace("PresentationAttribute not found for " + viewModelType.Name +
                    ". Assuming ContentPage presentation");
                // The view and view model types are stored so the popup action can build the right
                // page, and the other attribute settings keep the type's defaults.
                var attribute = new MvxPopupPagePresentationAttribute();
                attribute.ViewType = viewType;
                attribute.ViewModelType = viewModelType;
                return attribute;
            }

            return base.CreatePresentationAttribute(viewModelType, viewType);
        }


        private async Task<bool> ShowPopupPage(Type view, MvxPopupPagePresentationAttribute attribute, MvxViewModelRequest request)
        {
            try
            {
                Page page =
                    await CloseAndCreatePage(
                        view,
                        request,
                        attribute,
                        false,
                        true, true);

                //Page might be null if view model doesn't want to navigate
                if (FormsApplication.MainPage is null)
                    FormsApplication.MainPage =
                       new NavigationPage(new ContentPage { Title = "ContentPage" });
                // The push goes through MainPage.Navigation, which the placeholder above
                // guarantees exists. A null or non-popup page fails this pattern and is skipped.
                if (page is PopupPage popupPage)
                {
                    await FormsApplication.MainPage.Navigation.PushPopupAsync(popupPage, attribute.Animated);
                }
                // True is returned whether or not a popup was pushed.
                return true;
            }
    
            catch (Exception)
            {
                throw;
            }
        }
        private async Task<bool> ClosePopupPage(IMvxViewModel viewModel, MvxPopupPagePresentationAttribute attribute)
        {
            if (viewModel == null)
            {
                throw new ArgumentNullException(nameof(viewModel));
            }
            // The view model is only null-checked. The topmost popup is closed, not necessarily
            // this view model's page.
            var page = FormsApplication.MainPage.Navigation.ModalStack.LastOrDefault();
            // Only when no popup is open and the top modal is a NavigationPage holding more than
            // one page, go back one page inside it instead.
            if(PopupNavigation.Instance.PopupStack.Count == 0 && page is NavigationPage np && np.Navigation.NavigationStack.Count > 1)
            {
                // Example: no popup is open and the top modal NavigationPage holds [List, Detail],
                // so Detail is popped and List remains.
                await np.Navigation.PopAsync();
            }
            else
            await FormsApplication.MainPage.Navigation.PopPopupAsync(attribute.Animated);
            // The close action reports true in both branches, and failures surface only as
            // exceptions from the awaited calls.
            return true;
        }
    }
}
