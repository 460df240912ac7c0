/*
 * Wraps one stored Azure blob picture for display in a list, with every shown value read from the
 * model. The constructor without a model builds the new-picture placeholder entry, where the path
 * and name are null and the entry is neither synced nor editable. ReloadImageSourceAsync forces
 * the image to load again from its file path.
 */
using FFImageLoading.Cache;
using FFImageLoading.Forms;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Azure;
using System;
using System.Threading.Tasks;

namespace BrineVio.Core.ViewModels.Projects.MeasurementData
{
    public class MeasurementPictureListItemViewModel : ViewModelBase
    {
        public AzureBlobPictureModel Model { get; }

        public bool IsNewPictureVm { get; }

        public string ProjectDataNr => Model?.ProjectDataNr;

        public string ProjectDataId => Model?.ProjectDataId;

        public string ImageFullPath => Model?.FilePath;

        public string ImageName => Model?.FileName;

        public bool IsSynced => Model?.IsUploaded ?? false;

        /// <summary>
        /// Only pictures that exist and are not yet uploaded can be edited.
        /// </summary>
        public bool IsEditable => (Model != null) && !Model.IsUploaded;

        string _imageSource;
        public string ImageSource
        {
            get => _imageSource;
            private set => SetProperty(ref _imageSource, value);
        }

        public MeasurementPictureListItemViewModel(ILocaleAdapter localeAdapter, AzureBlobPictureModel model)
            : base(localeAdapter)
        {
            Model = model ?? throw new ArgumentNullException(nameof(model));

            _imageSource = model.FilePath;

            IsNewPictureVm = false;
        }

        public MeasurementPictureListItemViewModel(ILocaleAdapter localeAdapter)
            : base(localeAdapter)
        {
            Model = null;
            IsNewPictureVm = true;
        }

        public async Task ReloadImageSourceAsync()
        {
            var newImageSource = Model?.FilePath;

            // Clearing the source first and setting it again after the cache for that path is
            // cleared makes the bound image reload even though the path string is the same.
            ImageSource = null;

            await CachedImage
                .InvalidateCache(newImageSource, CacheType.All, true);

            ImageSource = newImageSource;
        }
    }
}
