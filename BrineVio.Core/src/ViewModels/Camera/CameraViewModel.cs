/*
 * Camera screen view model that hands a captured photo back to whoever navigated here. The view
 * executes TakePhotoCommand with a CameraFile, and the view model closes, returning that file's
 * path as a FileResult.
 */
using MvvmCross.ViewModels;
using System.Windows.Input;
using BrineVio.Core.Adapters;
using Seldenor.CameraView.Core;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Microsoft.Extensions.Logging;
using Xamarin.Essentials;

namespace BrineVio.Core.ViewModels.Camera
{
    public class CameraViewModel : ViewModelResultBase<FileResult>
    {
        #region Members

        private ICommand _takePhotoCommand;

        #endregion

        #region Commands
        /// <summary>
        /// Created on first access and cached, so every binding gets the same command instance.
        /// </summary>
        public ICommand TakePhotoCommand => _takePhotoCommand ?? (_takePhotoCommand = new MvxCommand<CameraFile>(SetResult));
       
        #endregion

        #region Ctors
        public CameraViewModel(ILocaleAdapter localizeAdapter,
                               IExtendedUserDialogs dialogs,
                               IMvxNavigationService navigationService,
                               ILoggerFactory loggerFactory)
            : base(localizeAdapter, dialogs, navigationService, loggerFactory)
        {
        }

        #endregion

        #region Метhods

        /// <summary>
        /// Only the file path is carried over; the CameraFile itself is not kept.
        /// </summary>
        private void SetResult(CameraFile data)
        {
            CloseAsync(new FileResult(data.Path));
        }

        #endregion
    }
}
