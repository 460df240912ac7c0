/*
 * Drives a speech-to-text page. It checks recognizer availability as the view appears, starts
 * recognition once the view is visible, and returns the recognized text on save or null on cancel.
 * PulsatorMode follows each stage: slow while listening, fast while the final result is computed,
 * and off when the view leaves. Error and IsBusy raise their derived properties from their
 * setters, keeping HasError and CanBeStopped current.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Microsoft.Extensions.Logging;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Services.Speech;
using static BrineVio.Core.Views.PulsatorView;

namespace BrineVio.Core.ViewModels.Speech
{
    public class SpeechToTextViewModel : ViewModelResultBase<string>
    {
        #region Fields
        private readonly ISpeechToTextService _speechToTextService;
        public PulsatorMode _pulsatorMode;
        public string _error;
        public IMvxAsyncCommand _saveCommand;
        private ICommand _cancelCommand;
        #endregion // Fields

        #region Properties
        public PulsatorMode PulsatorMode
        {
            get => _pulsatorMode;
            set => SetProperty(ref _pulsatorMode, value);
        }

        public string Error
        {
            get => _error;
            set
            {
                SetProperty(ref _error, value);
                // HasError and CanBeStopped are derived from Error, so both are raised after every
                // assignment, even when SetProperty saw no change.
                RaisePropertiesChanged(nameof(HasError), nameof(CanBeStopped));
            }
        }

        public bool HasError => !string.IsNullOrEmpty(Error);

        public IMvxAsyncCommand SaveCommand
            => _saveCommand ??
               (_saveCommand = new MvxAsyncCommand(async () => await StopAndSaveAsync()));

        public ICommand CancelCommand
            => _cancelCommand ??
               (_cancelCommand = new MvxAsyncCommand(async () => await StopAndCancelAsync()));

        /// <summary>
        /// False while a save is awaited or once an error is set.
        /// </summary>
        public bool CanBeStopped => !IsBusy && !HasError;

        public override bool IsBusy
        {
            get => base.IsBusy;
            set
            {
                base.IsBusy = value;
                RaisePropertyChanged(nameof(CanBeStopped));
            }
        }
        #endregion // Properties

        #region Constructors

        public SpeechToTextViewModel(
            ILocaleAdapter localeAdapter,
            IExtendedUserDialogs dialogs,
            IMvxNavigationService navigationService,
            ILoggerFactory loggerFactory,
            ISpeechToTextService speechToTextService)
            : base(localeAdapter, dialogs, navigationService, loggerFactory)
        {
            _speechToTextService = speechToTextService;
        }

        #endregion // Constructors

        #region Lifecycle
        public override void ViewAppearing()
        {
            base.ViewAppearing();

            // ViewAppearing runs before ViewAppeared, so an unavailable recognizer sets Error here
            // and the start in ViewAppeared is skipped.
            if (!_speechToTextService.CheckAvailability())
            {
                Error = _speechToTextService.Error;
            }
        }

        public override void ViewAppeared()
        {
            base.ViewAppeared();

            if (!HasError)
            {
                PulsatorMode = PulsatorMode.Slow;
                // The returned task is not awaited, so the lifecycle call returns at once; the
                // outcome is read later through StopAndRecognizeAsync and the service's Error.
                _speechToTextService.StartRecognitionAsync().DiscardTask();
            }
        }

        public override void ViewDisappearing()
        {
            base.ViewDisappearing();
            PulsatorMode = PulsatorMode.Off;
        }

        #endregion Lifecycle

        #region Methods

        public async Task StopAndSaveAsync()
        {
            IsBusy = true;
            PulsatorMode = PulsatorMode.Fast;

            var result = await _speechToTextService.StopAndRecognizeAsync();
            IsBusy = false;
            // The page stays open only when there is no result and the service reports an error; a
            // null result with no error still closes, returning null to the caller.
            if (result == null && _speechToTextService.Error != null)
            {
                Error = _speechToTextService.Error;
            }
            else
            {
                await CloseAsync(result);
            }
        }

        private async Task StopAndCancelAsync()
        {
            // Stop is requested only while the service is still recognizing; in both cases the
            // page closes with a null result.
            if (_speechToTextService.IsRecognizing)
            {
                await _speechToTextService.StopAndCancelAsync();
            }
            await CloseAsync();
        }
        #endregion Methods
        
    }
}
