/*
 * PDF viewer view model that resolves a document id to its PDF file path, shows the file under a
 * title, and lets the user email or sign it. Prepare starts the path lookup on a background task,
 * so PdfFilePath and Title may still be null when the page first shows. Adding a signature
 * navigates to the signature page with the document id and inserts the returned image into the PDF
 * file. It then raises ReloadPdfRequsted so the view reloads the changed file. Insertion errors
 * are logged and shown; a cancelled signature does nothing.
 */
using MvvmCross.ViewModels;
using BrineVio.Core.Adapters;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using System.Threading.Tasks;
using System;
using BrineVio.Core.Helpers;
using Microsoft.Extensions.Logging;
using BrineVio.Core.Services.PDF;
using BrineVio.Core.ViewModels.Signature;
using BrineVio.Core.Models;

namespace BrineVio.Core.ViewModels.PDF
{
    public class PdfViewerViewModel : ViewModelBase<PdfViewerViewModel.Data>
    {
        #region Members
        private readonly ISharingAdapter _sharingAdapter;
        private readonly IPdfGeneratorService _pdfService;

        private string _documentId;
        private string _title;
        public string _pdfFilePath;
        #endregion


        #region Events

        /// <summary>
        /// Raised only after a signature was inserted successfully.
        /// </summary>
        public event EventHandler<EventArgs> ReloadPdfRequsted;

        #endregion

        #region Properties

        /// <summary>
        /// Private but change-notifying; set by the Prepare task and passed on to the signature
        /// page.
        /// </summary>
        private string DocumentId
        {
            get => _documentId;
            set => SetProperty(ref _documentId, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Assigned from the background task started in Prepare, so the change notification is
        /// raised on that thread.
        /// </summary>
        public string PdfFilePath
        {
            get => _pdfFilePath;
            set => SetProperty(ref _pdfFilePath, value);
        }

        #endregion

        #region Commands

        private IMvxCommand _sendEmailCommand;
        public IMvxCommand SendEmailCommand =>
            _sendEmailCommand ?? (_sendEmailCommand = new ExtendedMvxAsyncCommand(async () => await SendEmailAsync()));

        private IMvxCommand _addSignatureCommand;
        public IMvxCommand AddSignatureCommand =>
             _addSignatureCommand ?? (_addSignatureCommand = new ExtendedMvxAsyncCommand(async () => await AddSignatureAsync()));

        #endregion

        #region Ctors
        public PdfViewerViewModel(ILocaleAdapter localeAdapter,
                                  IExtendedUserDialogs dialogs,
                                  IMvxNavigationService navigationService,
                                  ILoggerFactory loggerFactory,
                                  ISharingAdapter sharingAdapter,
                                  IPdfGeneratorService pdfService) :
            base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _sharingAdapter = sharingAdapter;
            _pdfService = pdfService;
        }

        #endregion

        #region Overrides

        public override void Prepare(Data parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            // NOTE: Perform initialization async for better performance
            _ = Task.Run(async () =>
            {
                // Runs on a thread-pool thread and the task is discarded, so an exception from
                // GetPdfFullPathAsync leaves PdfFilePath and Title unset without reaching the
                // caller.
                DocumentId = parameter.DocumentId;
                var filePath = await _pdfService.GetPdfFullPathAsync(parameter.DocumentId);

                PdfFilePath = filePath;
                // Title is assigned only after the path lookup completes.
                Title = parameter.Title;
            });
        }

        #endregion

        #region Command Handlers

        private Task SendEmailAsync()
        {
            // Only the subject and the attachment path are filled, with the PDF MIME type; the
            // other fields are null.
            var data = new SharingDataModel(null, Resources[Strings.ProjectDataPdfPageDataEmailSubject], null, PdfFilePath, "application/pdf");
            return _sharingAdapter.ShareEmail(data);
        }

        private async Task AddSignatureAsync()
        {
            // Yields null when the signature page closes without a saved signature, which the
            // check below handles.
            var singatureImagePath = await this.NavigateAsync<SignatureViewModel, SignatureViewModel.Data, string>(new SignatureViewModel.Data(DocumentId));

            if (singatureImagePath == null)
            {
                Log.LogDebug("Signature was not saved");
                return;
            }

            // Busy is set only once there is a signature to insert; finally clears it after both
            // success and failure.
            IsBusy = true;
            Log.LogDebug("Signature image was saved to {0}", singatureImagePath);

            try
            {
                // Signing
                await _pdfService.InsertSignatureAsync(PdfFilePath, singatureImagePath);

                // Reloading page
                ReloadPdfRequsted?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                // The document stays as it was and the page stays open, so the user can try again.
                Log.LogError(e, "Cannot insert signature {0} into document {1}", singatureImagePath, DocumentId);
                Dialogs.Alert(string.Format(Resources[Strings.ProjectDataPdfPageDialogSignatureErrorIs], e.Message),
                              Resources[Strings.ProjectDataPdfPageDialogSignatureError]);
            }
            finally
            {
                IsBusy = false;
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// Navigation parameter for this page; the constructor throws ArgumentNullException if
        /// either value is null.
        /// </summary>
        public class Data
        {
            public string DocumentId { get; }

            public string Title { get; }

            public Data(string documentId, string title)
            {
                DocumentId = documentId ?? throw new ArgumentNullException(nameof(documentId));
                Title = title ?? throw new ArgumentNullException(nameof(title));
            }


        }

        #endregion
    }
}
