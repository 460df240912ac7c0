/*
 * Opens the system share chooser for an email built from a SharingDataModel. Recipient, subject
 * and body are added only when they are non-null. An attachment is passed as a content URI from
 * the app's FileProvider rather than as a file path. Failure to start the chooser is logged and
 * reported as false instead of being thrown.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Net;
using AndroidX.Core.Content;
using FileProvider = AndroidX.Core.Content.FileProvider;
using Microsoft.Extensions.Logging;
using MvvmCross;
using BrineVio.Core.Adapters;
using BrineVio.Core.Localization;
using BrineVio.Core.Models;

namespace BrineVio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class SharingAdapter : ISharingAdapter
    {
        private const string IntentEmailType = "vnd.android.cursor.dir/email";

        private readonly ILogger<SharingAdapter> _logger;

        private Context AppContext => global::Android.App.Application.Context;

        private Android.App.Activity Activity => Xamarin.Essentials.Platform.CurrentActivity;

        /// <summary>
        /// GetUriForFile requires this value to equal the authority of a FileProvider declared for
        /// the package.
        /// </summary>
        private string FileProviderAuthority => AppContext.PackageName + ".fileprovider";

        public SharingAdapter(ILogger<SharingAdapter> logger)
        {
            _logger = logger;
        }

        public Task<bool> ShareEmail(SharingDataModel model)
        {
            var intent = new Intent(Intent.ActionSend);
            intent.SetType(IntentEmailType);
            if (model.To != null)
            {
                intent.PutExtra(Intent.ExtraEmail, new[] { model.To });
            }

            if (model.Subject != null)
            {
                intent.PutExtra(Intent.ExtraSubject, model.Subject);
            }

            if (model.Body != null)
            {
                intent.PutExtra(Intent.ExtraText, model.Body);
            }

            if (model.HasAttachment)
            {
                // The attachment path must lie under a path the provider exposes, or GetUriForFile
                // throws; since this call is outside the try, that exception reaches the caller
                // rather than being returned as false.
                var fileUri = FileProvider.GetUriForFile(global::Android.App.Application.Context, FileProviderAuthority, new Java.IO.File(model.AttachmentFilePath));
                intent.PutExtra(Intent.ExtraStream, fileUri);
            }

            try
            {
                Activity.StartActivity(Intent.CreateChooser(intent, AppStrings.ProjectDataPdfPageTitleShareEmail));
                return Task.FromResult(true);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Cannot share an email");
                return Task.FromResult(false);
            }
        }
    }
}
