/*
 * Lets the user draw a signature and saves it for the document id given through Prepare. The
 * caller that navigated here receives the saved file path, or null on cancel. The view must set
 * SingatureJpegProvider before the save command runs. SaveAsync hands that provider and the id to
 * the signature service and closes with the path it returns.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BrineVio.Core.Adapters;
using BrineVio.Core.Services.Signature;

namespace BrineVio.Core.ViewModels.Signature
{
    public class SignatureViewModel : ViewModelBase<SignatureViewModel.Data, string>
    {
        #region Nested Types

        public class Data
        {
            public string SignatureId { get; }

            public Data(string signatureId)
            {
                // A null id is rejected here, and Prepare rejects a null Data, so _documentId is
                // set from a non-null value.
                SignatureId = signatureId ?? throw new ArgumentNullException(nameof(signatureId));
            }
        }
        
        #endregion // Nested Types
        
        #region Fields
        
        private readonly ISignatureService _signatureService;
        private string _documentId;
        private ICommand _cancelCommand;
        private ICommand _saveCommand;
        
        #endregion // Fields
        
        #region Properties
        
        /// <summary>
        /// Cancel goes through the parameterless CloseAsync, which ViewModelResultBase turns into a
        /// close with a null path.
        /// </summary>
        public ICommand CancelCommand => _cancelCommand
                                            ?? (_cancelCommand = new MvxCommand(async () => await CloseAsync()));

        public ICommand SaveCommand => _saveCommand
                                          ?? (_saveCommand = new MvxAsyncCommand(async () => await SaveAsync()));

        public Func<Task<Stream>> SingatureJpegProvider { get; set; }

        #endregion // Properties

        #region Constructors

        public SignatureViewModel(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory logProvider,
            ISignatureService signatureService)
            : base(localeAdapter, dialogs, navigationService, logProvider)
        {
            _signatureService = signatureService;
        }
        
        #endregion // Constructors
        
        #region Public Methods
        
        public override void Prepare(Data parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            _documentId = parameter.SignatureId;
        }

        #endregion // Public Methods
        
        #region Private Methods
        
        private async Task SaveAsync()
        {
            if (SingatureJpegProvider == null)
            {
                // The view has to assign the provider first; without it there is no image source
                // to save.
                throw new InvalidOperationException($"Cannot save a signature image if the \"{nameof(SingatureJpegProvider)}\" property is not set");
            }

            IsBusy = true;
            
            try
            {
                // The provider delegate is passed on as it is, together with the id stored by
                // Prepare.
                var filePath = await _signatureService.SaveAsync(_documentId, SingatureJpegProvider);
                await CloseAsync(filePath);
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Cannot save the signature image");
                // IsBusy is cleared only on failure so the user can try again; on success the page
                // closes and the flag stays set.
                IsBusy = false;
            }
        }
        
        #endregion // Private Methods
    }
}
