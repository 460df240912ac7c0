/*
 * Lists, adds, deletes and syncs the pictures attached to one measurement data entry. Prepare must
 * run first, because refreshing, saving and syncing all read DataNr and DataId from the InData it
 * stores. RefreshAsync clears ImagesList, can sync first through SaveChangesAsync, then adds a
 * model-less placeholder item followed by the loaded pictures. A picked, captured or dropped file
 * goes through SaveImageAsync, which stores it with the picture service and inserts it after the
 * placeholder. Saving a picture and deleting one both set PicturesChanged, and while IsBusy is set
 * during a refresh, delete and edit requests return early.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Seldenor.FormsKit;
using MvvmCross.Commands;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Models.Azure;
using BrineVio.Core.Models.Azure.Filters;
using BrineVio.Core.Services.Azure;
using BrineVio.Core.Services.Pictures;
using BrineVio.Core.ViewModels.Camera;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using MvvmCross.Navigation;

namespace BrineVio.Core.ViewModels.Projects.MeasurementData
{
    public class MeasurementPicturesViewModel : ViewModelBase<MeasurementPicturesViewModel.InData>
    {
        #region Class Types

        /// <summary>
        /// Input passed to Prepare. DataNr is always required; DataId is either a non-null id or
        /// null, depending on which constructor is used.
        /// </summary>
        public class InData
        {
            #region Constructors

            /// <summary>
            /// Both arguments must be non-null. Use the single-argument constructor when the entry
            /// has no id.
            /// </summary>
            public InData(string dataId, string dataNr)
            {
                DataId = dataId ?? throw new ArgumentNullException(nameof(dataId));
                DataNr = dataNr ?? throw new ArgumentNullException(nameof(dataNr));
            }

            /// <summary>
            /// Leaves DataId null, so HasDataId is false and the loaders and the sync call take
            /// their number-only overloads.
            /// </summary>
            public InData(string dataNr)
            {
                DataId = null;
                DataNr = dataNr ?? throw new ArgumentNullException(nameof(dataNr));
            }

            #endregion

            #region Properties

            public string DataId { get; }

            public string DataNr { get; }

            #endregion
        }

        #endregion

        #region Members

        private readonly IPicturesService _pictureService;
        private readonly IAzureSyncService _azureSyncService;
        private readonly IAzureEasyTablesService _azureTablesService;
        private readonly ISettingsAdapter _settingsAdapter;
        private readonly IPermissions _permissions;
        private readonly IMediaPicker _media;
        private readonly IDeviceInfoAdapter _deviceInfoAdapter;
        private InData _inData;
        private ICommand _refreshCommand;
        private ICommand _pictureRequestedCommand;
        private ICommand _contextActionCommand;
        private ICommand _editImageCommand;
        /// <summary>
        /// Backing field for ImagesList, created on first read of that property.
        /// </summary>
        public ObservableCollection<MeasurementPictureListItemViewModel> _imagesList;
        /// <summary>
        /// Backing field for PicturesChanged.
        /// </summary>
        private bool _pcituresChanged;

        #endregion

        #region Properties

        /// <summary>
        /// True only when Prepare received an InData with an id. It chooses between the id and
        /// number-only overloads of the picture and sync services.
        /// </summary>
        public bool HasDataId => _inData?.DataId != null;

        /// <summary>
        /// A refresh started from this command always syncs before loading (preSync is true).
        /// </summary>
        public ICommand RefreshCommand => _refreshCommand ?? (_refreshCommand = new MvxAsyncCommand(async () => await RefreshAsync(true)));

        public ICommand PictureRequestedCommand => _pictureRequestedCommand ?? (_pictureRequestedCommand = new MvxAsyncCommand(PictureRequestedAsync));
        
        /// <summary>
        /// Runs for the context action on a list item and asks to delete that picture.
        /// </summary>
        public ICommand ContextActionCommand => _contextActionCommand ?? (_contextActionCommand = new MvxAsyncCommand<MeasurementPictureListItemViewModel>(async (item) => await ContextActionRequestedAsync(item)));
        public ICommand EditImageCommand => _editImageCommand ?? (_editImageCommand = new MvxAsyncCommand<MeasurementPictureListItemViewModel>(async (item) => await EditImageRequestedAsync(item)));

        /// <summary>
        /// Created on first access, so bindings never see a null collection.
        /// </summary>
        public ObservableCollection<MeasurementPictureListItemViewModel> ImagesList => _imagesList ?? (_imagesList = new ObservableCollection<MeasurementPictureListItemViewModel>());

        /// <summary>
        /// Set to true after a successful save or delete. Nothing in this class sets it back to
        /// false.
        /// </summary>
        public bool PicturesChanged { get => _pcituresChanged; set => SetProperty(ref _pcituresChanged, value); }

        #endregion

        public MeasurementPicturesViewModel(ILocaleAdapter localeAdapter,
                                            IExtendedUserDialogs dialogs,
                                            IMvxNavigationService navigationService,
                                            ILoggerFactory loggerFactory,
                                            IPicturesService pictureService,
                                            IAzureSyncService azureSyncService,
                                            IAzureEasyTablesService azureTablesService,
                                            ISettingsAdapter settingsAdapter,
                                            IPermissions permissions,
                                            IMediaPicker media,
                                            IDeviceInfoAdapter deviceInfoAdapter)
                                            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _pictureService = pictureService;
            _azureSyncService = azureSyncService;
            _azureTablesService = azureTablesService;
            _settingsAdapter = settingsAdapter;
            _permissions = permissions;
            _media = media;
            _deviceInfoAdapter = deviceInfoAdapter;
        }

        /// <summary>
        /// A null parameter throws. RefreshAsync, SaveChangesAsync and SaveImageAsync all
        /// dereference the stored InData, so this must run before them.
        /// </summary>
        public override void Prepare(InData parameter)
        {
            _inData = parameter ?? throw new ArgumentNullException(nameof(parameter));
        }

        /// <summary>
        /// Chooses library or camera, asks for the permission the platform needs, gets a FileResult
        /// and hands it to SaveImageAsync. Any path that leaves picked null, such as a cancel, a
        /// denied permission or a platform that is neither iOS nor Android, ends without saving.
        /// </summary>
        private async Task PictureRequestedAsync()
        {
            bool useLibrary = false;
            bool useCamera = false;

            // Only when capture is supported is the user asked. A cancel returns something that
            // matches neither option, so both flags stay false.
            if (_media.IsCaptureSupported)
            {
                var selectOptions = new[]
                {
                    Resources["ProjectDataPagePhotoLibrary"],
                    Resources["ProjectDataPageCamera"]
                };

                var selection = await Dialogs.ActionSheetAsync(null,
                                                              Resources["ProjectDataPageCancel"],
                                                              null,
                                                              default(System.Threading.CancellationToken?),
                                                              selectOptions);

                // The selection is compared with the localized option texts themselves, so the two
                // texts must differ for the choice to be told apart.
                useLibrary = selection == selectOptions[0];
                useCamera = selection == selectOptions[1];
            }
            else
            {
                // Without capture support the library is used directly, and no choice is shown.
                Log.LogWarning("Only photo library is supported");
                useLibrary = true;
            }

            FileResult picked = null;

            if (useLibrary)
            {
                // iOS needs the Photos permission and Android needs StorageRead. On any other
                // platform picked stays null.
                if (this.IsiOS())
                {
                    if (await _permissions.RequestPermissionAsync<Permissions.Photos>(Log))
                    {
                        picked = await _media.PickPhotoAsync();
                    }
                    else
                    {
                        ShowError(Resources["ProjectDataPageErrorNoGalleryPermission"]);
                    }
                }
                else if (this.IsAndroid())
                {
                    if (await _permissions.RequestPermissionAsync<Permissions.StorageRead>(Log))
                    {
                        picked = await _media.PickPhotoAsync();
                    }
                    else
                    {
                        ShowError(Resources["ProjectDataPageErrorNoStoragePermission"]);
                    }
                }
            }
            else if (useCamera)
            {
                if (this.IsiOS())
                {
                    if (await _permissions.RequestCameraPermissionAsync(_deviceInfoAdapter, Log))
                    {
                        picked = await _media.CapturePhotoAsync(new MediaPickerOptions());
                    }
                    else
                    {
                        ShowError(Resources["ProjectDataPageErrorNoCameraPermission"]);
                    }
                }
                else if (this.IsAndroid())
                {
                    if (await _permissions.RequestCameraPermissionAsync(_deviceInfoAdapter, Log))
                    {
                        // With UseInBuildCamera set on Android, the app's CameraViewModel is
                        // opened and its FileResult is used. Otherwise the system capture runs.
                        if (_settingsAdapter.UseInBuildCamera)
                        {
                            picked = await NavigationService.Navigate<CameraViewModel, FileResult>();
                        }
                        else
                        {
                            picked = await _media.CapturePhotoAsync(new MediaPickerOptions());
                        }
                    }
                    else
                    {
                        ShowError(Resources["ProjectDataPageErrorNoCameraPermission"]);
                    }
                }
            }


            // For a denied permission the error was already shown above; here the case is only
            // logged.
            if (picked == null)
            {
                Log.LogDebug("picked is null");
                return;
            }

            await SaveImageAsync(picked);
        }

        #region Refresh

        /// <summary>
        /// Deletes one picture after the user confirms. Requests are ignored while busy, and items
        /// whose Model is null are skipped.
        /// </summary>
        private async Task ContextActionRequestedAsync(MeasurementPictureListItemViewModel item)
        {
            if (IsBusy)
            {
                Log.LogWarning($"Cannot delete an image while VM is busy");
                return;
            }

            if (item.Model == null)
            {
                Log.LogWarning("A VM without model was requested to be deleted");
                return;
            }

            if (!await Dialogs.ConfirmAsync(new ConfirmConfig
            {
                CancelText = Resources["MeasurementPicturesPageDialogCancel"],
                Message = string.Format(Resources["MeasurementPicturesPageDialogMessageDeleting"], item.ImageName),
                OkText = Resources["MeasurementPicturesPageDialogDelete"],
                Title = Resources["MeasurementPicturesPageDialogConfirmDeleting"]
            }))
            {
                Log.LogInformation("User cancelled picture to be deleted");
                return;
            }

            // The loading dialog appears only after confirmation and is hidden after both success
            // and failure.
            Dialogs.ShowLoading(Resources["MeasurementPicturesPageDialogDeleting"]);

            // On success the item is removed from the list and PicturesChanged is set. On failure
            // the result's Error is shown and the list is left unchanged.
            var result = await _pictureService.DeleteAsync(item.Model);

            if (result.IsSuccess)
            {
                ImagesList.Remove(item);
                PicturesChanged = true;
            }
            else
            {
                Dialogs.Alert(string.Format(Resources["MeasurementDataPageTabDialogDeletionErrorIs"], result.Error),
                                            Resources["MeasurementDataPageDialogDeletionError"]);
            }

            Dialogs.HideLoading();
        }

        /// <summary>
        /// Opens the drawing page with the image's full path. When the page reports a change, the
        /// item reloads its image source so the edited file shows.
        /// </summary>
        private async Task EditImageRequestedAsync(MeasurementPictureListItemViewModel item)
        {
            if (IsBusy)
            {
                Log.LogWarning($"Cannot edit an image while VM is busy");
                return;
            }

            var changed = await this.NavigateAsync<Drawing.DrawingViewModel, string, Models.Base.ValueWrapper<bool>>(item.ImageFullPath);

            if (changed) await item.ReloadImageSourceAsync();
        }

        /// <summary>
        /// preSync true runs SaveChangesAsync before loading, so the list reflects the synced
        /// state. The list is cleared before the sync, so only an empty list shows while the sync
        /// runs.
        /// </summary>
        public async Task RefreshAsync(bool preSync)
        {
            Log.LogDebug("RefreshAsync; preSync = {0}", preSync);

            IsBusy = true;
            try
            {
                ImagesList.Clear();

                if (preSync)
                {
                    await SaveChangesAsync();
                }

                IList<MeasurementPictureListItemViewModel> newVms;
                // The id overload is used when the entry has an id, otherwise the number-only
                // overload.
                if (HasDataId)
                {
                    newVms = await GetImages(_inData.DataNr, _inData.DataId);
                }
                else
                {
                    newVms = await GetImages(_inData.DataNr);
                }

                // The placeholder is added before the pictures, so it always sits at index 0 after
                // a refresh. SaveImageAsync relies on this by inserting new items at index 1.
                ImagesList.Add(new MeasurementPictureListItemViewModel(LocaleAdapter));

                // With a null result only the placeholder is shown.
                if (newVms == null)
                {
                    Log.LogWarning("newVms is null!");
                }
                else
                {
                    Log.LogDebug("Loaded {0} image(s)", newVms.Count);

                    foreach (var vm in newVms)
                    {
                        ImagesList.Add(vm);
                    }
                }
            }
            finally
            {
                // While busy, delete and edit requests are ignored, so this is reset on every path.
                IsBusy = false;
            }
        }

        #endregion

        /// <summary>
        /// Automatically saves the image.
        /// </summary>
        /// <param name="file">File.</param>
        public void DropImageFile(FileResult file)
        {
            Log.LogDebug("Received image drop");

            // The save runs without being awaited, so DropImageFile returns before it finishes and
            // the caller does not learn whether it worked.
            SaveImageAsync(file).DiscardTask();
        }

        /// <summary>
        /// Wraps each model the service returns in an item view model. RefreshAsync appends these
        /// after the placeholder.
        /// </summary>
        private async Task<IList<MeasurementPictureListItemViewModel>> GetImages(string nr, string id)
        {
            var result = await _pictureService.GetImagesAsync(nr, id);
            return result.Select(model => new MeasurementPictureListItemViewModel(LocaleAdapter, model)).ToList();
        }

        private async Task<IList<MeasurementPictureListItemViewModel>> GetImages(string nr)
        {
            var result = await _pictureService.GetImagesAsync(nr);
            return result.Select(model => new MeasurementPictureListItemViewModel(LocaleAdapter, model)).ToList();
        }

        /// <summary>
        /// Builds a sync filter from the id and number, syncs this entry's pictures, then syncs the
        /// ProjectPictureTableModel table. The sync runs whatever PicturesChanged holds; the flag
        /// is only logged.
        /// </summary>
        public async Task SaveChangesAsync()
        {
            Log.LogDebug("SaveChangesAsync, PicturesChanged = {0}", PicturesChanged);

            // DataId is passed as it stands, including null when the entry has no id.
            var filterData = _settingsAdapter.GetAzureSyncFilter(_inData.DataId, _inData.DataNr);

            if (HasDataId)
            {
                await _azureSyncService.SyncPicturesAsync(filterData, _inData.DataNr, _inData.DataId);
            }
            else
            {
                await _azureSyncService.SyncPicturesAsync(filterData, _inData.DataNr);
            }

            await _azureSyncService.SyncTablesAsync(filterData, typeof(ProjectPictureTableModel));
        }

        /// <summary>
        /// Stores the file through the picture service and returns false when no model comes back.
        /// The stream is opened only through the supplied factory, and the last argument is true on
        /// every platform except iOS.
        /// </summary>
        private async Task<bool> SaveImageAsync(FileResult file)
        {
            if (file == null)
            {
                // A null file throws rather than returning false.
                throw new ArgumentNullException(nameof(file));
            }

            var model = await _pictureService.AddPictureToMeasurementDataAsync(_inData.DataNr,
                                                                               _inData.DataId,
                                                                               file.FullPath,
                                                                               () => file.OpenReadAsync(),
                                                                               !this.IsiOS());
            
            if (model == null)
            {
                Log.LogError("Picked image was not saved!");
                return false;
            }

            // The insert below uses index 1, keeping the placeholder first. Without the placeholder
            // a refresh has cleared the list or has not run yet, and it lists the saved file.
            Log.LogDebug("Picked image was saved at {0}", model.FilePath);

            // Add new VM to list
            if (ImagesList.Count > 0)
                ImagesList.Insert(1, new MeasurementPictureListItemViewModel(LocaleAdapter, model));
            // Set even when the list was empty and no item was inserted.
            PicturesChanged = true;
            return true;
        }
    }
}
