/*
 * Drawing editor view model that receives an image file path, lets the view render the edited
 * image into that file, and tells the caller whether it saved. The view must assign
 * ImageSaveInvoker, which writes the drawing to a stream; SaveCommand opens the file for
 * overwrite, calls it, then closes with true. CloseCommand closes at once when IsDrawingEmpty is
 * set, otherwise asks whether to save, discard or stay. A failed save is logged and shown in an
 * alert, and the page stays open.
 */
using MvvmCross.ViewModels;
using System.Windows.Input;
using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BrineVio.Core.Models.Base;
using BrineVio.Core.Models.Dialogs;
using BrineVio.Core.Helpers;

namespace BrineVio.Core.ViewModels.Drawing
{
    public class DrawingViewModel : ViewModelBase<string, ValueWrapper<bool>>
    {
        #region Consts
        /// <summary>
        /// Quality value handed to ImageSaveInvoker together with the output stream.
        /// </summary>
        private const float JpegQuality = 0.93f;
        #endregion

        #region Memebers
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private string _imageFilePath;
        private ICommand _saveCommand;
        private ICommand _closeCommand;
        private bool _isDrawingEmpty;
        #endregion

        #region Properties
        public IDeviceInfoAdapter DeviceInfoAdapter => _deviceInfoAdapter;
        public string ImageFilePath
        {
            get => _imageFilePath;
            set => SetProperty(ref _imageFilePath, value);
        }
        public ICommand SaveCommand => _saveCommand ?? (_saveCommand = new MvxAsyncCommand(async () => await OnSaveRequestedAsync()));
        /// <summary>
        /// Set by the view; OnSaveRequestedAsync throws InvalidOperationException while it is null.
        /// </summary>
        public Func<Stream, float, Task> ImageSaveInvoker { get; set; }
        public ICommand CloseCommand => _closeCommand ?? (_closeCommand = new MvxAsyncCommand(async () => await OnCloseRequestedAsync()));
        /// <summary>
        /// Set by the view; when true, closing skips the save prompt entirely.
        /// </summary>
        public bool IsDrawingEmpty
        {
            get => _isDrawingEmpty;
            set => SetProperty(ref _isDrawingEmpty, value);
        }

        #endregion

        #region Ctors
        public DrawingViewModel(ILocaleAdapter localeAdapter,
                                IExtendedUserDialogs dialogs,
                                IMvxNavigationService navigationService,
                                ILoggerFactory loggerFactory,
                                IDeviceInfoAdapter deviceInfoAdapter)
            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _deviceInfoAdapter = deviceInfoAdapter;
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Receives the path of the image to edit; saving overwrites this same file.
        /// </summary>
        public override void Prepare(string parameter)
        {
            ImageFilePath = parameter;
        }

        #endregion

        #region Command Handlers
        private async Task OnSaveRequestedAsync()
        {
            if (ImageSaveInvoker == null)
            {
                throw new InvalidOperationException($"Cannot save a drawing image if the \"{nameof(ImageSaveInvoker)}\" property is not set");
            }

            IsBusy = true;
            try
            {
                Dialogs.ShowLoading(Resources[Strings.DrawingPageDialogLoading]);
                // FileMode.Create truncates an existing file, so the edited image replaces the
                // original. The using block disposes the stream before the page closes.
                using (var outStream = File.Open(ImageFilePath, FileMode.Create, FileAccess.Write))
                {
                    await ImageSaveInvoker.Invoke(outStream, JpegQuality);
                }
                Dialogs.HideLoading();
                // IsBusy is not reset here because the page closes on success.
                await CloseAsync(new ValueWrapper<bool>(true));
            }
            catch (Exception e)
            {
                Log.LogError(e, "Cannot save edited image");
                // Only the failure path clears the busy state and the loading dialog, so the user
                // can retry.
                IsBusy = false;
                Dialogs.HideLoading();
                Dialogs.Alert(Resources[Strings.DrawingPageDialogError], string.Format(Resources[Strings.DrawingPageDialogErrorSaving], e.Message), 
                    Resources[Strings.DrawingPageDialogOk]);
            }
        }
        private async Task OnCloseRequestedAsync()
        {
            if (IsDrawingEmpty)
            {
                await CloseAsync();
                return;
            }
            var save = Resources[Strings.DrawingPageDialogSaveOk];
            var cancel = Resources[Strings.DrawingPageDialogSaveCancel];
            var dontSave = Resources[Strings.DrawingPageDialogSaveDont];
            // The neutral button carries the cancel text while the Cancel button carries the
            // don't-save text; the result is compared against these button texts below.
            var result = await Dialogs.ConfirmAsync(new ExtendedConfirmConfig
            {
                Title = Resources[Strings.DrawingPageDialogSaveTitle],
                Message = Resources[Strings.DrawingPageDialogSaveMessage],
                OkText = save,
                CancelText = dontSave,
                NeutralButtonText = cancel
            });
            if (result == dontSave)
            {
                await CloseAsync();
                return;
            }
            // Any other result, including the neutral cancel, leaves the page open; a successful
            // save closes it.
            if (result == save)
                await OnSaveRequestedAsync();
        }
        #endregion

    }
}
