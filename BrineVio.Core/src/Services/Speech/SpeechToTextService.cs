/*
 * Records microphone audio to a temporary WAV file and sends it to a cognitive speech service to
 * turn it into text. Callers start with StartRecognitionAsync, then finish with either
 * StopAndRecognizeAsync or StopAndCancelAsync. Both finishers require an active recording, and
 * both delete the file and clear its path afterwards. The current file path is shared state:
 * together with the recorder's flag it defines IsRecognizing. Failures are reported through the
 * Error property instead of exceptions, except when stopping with no active recording.
 */
using Microsoft.Extensions.Logging;
using BrineVio.Core.Adapters;
using BrineVio.Core.Helpers;
using BrineVio.Core.Localization;
using BrineVio.Core.Services.CognitiveApi;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace BrineVio.Core.Services.Speech
{
    public class SpeechToTextService : ISpeechToTextService
    {
        private readonly LocalizedResources _resources;
        private readonly ILogger<SpeechToTextService> _logger;
        private readonly ILocaleAdapter _localeAdapter;
        private readonly IAudioRecordingAdapter _recordingAdapter;
        private readonly ILocalFileStorageAdapter _fileStorageAdapter;
        private readonly IConnectivity _connectivity;
        private readonly IPermissions _permissions;
        private readonly ICognitiveSpeechToTextService _speechToTextService;
        /// <summary>
        /// The locales accepted by the recognizer; LocaleCode chooses from this set.
        /// </summary>
        private readonly ISet<string> _supportedLanguages;
        private string _defaultLanguage;

        /// <summary>
        /// Path of the recording in progress. It is null when nothing is being recorded, which
        /// makes IsRecognizing false.
        /// </summary>
        private string _targetFilePath;

        public SpeechToTextService(
            ILocaleAdapter localeAdapter,
            IConnectivity connectivity,
            IAudioRecordingAdapter recordingAdapter,
            ILocalFileStorageAdapter fileStorageAdapter,
            ICognitiveSpeechToTextService speechToTextService,
            IPermissions permissions,
            ILogger<SpeechToTextService> logger)
        {
            _localeAdapter = localeAdapter;
            _resources = new LocalizedResources(localeAdapter);
            _connectivity = connectivity;
            _recordingAdapter = recordingAdapter;
            _fileStorageAdapter = fileStorageAdapter;
            _speechToTextService = speechToTextService;
            _permissions = permissions;
            _logger = logger;

            _supportedLanguages = new HashSet<string>
            {
                "ar-EG",
                "ca-ES",
                "da-DK",
                "de-DE",
                "en-AU",
                "en-CA",
                "en-GB",
                "en-IN",
                "en-NZ",
                "en-US",
                "es-ES",
                "es-MX",
                "fi-FI",
                "fr-CA",
                "hi-IN",
                "it-IT",
                "ja-JP",
                "ko-KR",
                "nb-NO",
                "nl-NL",
                "pl-PL",
                "pt-BR",
                "pt-PT",
                "ru-RU",
                "sv-SE",
                "zh-CN",
                "zh-HK",
                "zh-TW"
            };
            _defaultLanguage = "de-DE";
        }

        public bool IsRecognizing => _recordingAdapter.IsRecording && _targetFilePath != null;

        public string Error { get; private set; }

        /// <summary>
        /// Returns false with a localized Error when microphone permission is refused, and false
        /// with the exception message when path creation or the recorder fails. Each recording gets
        /// a fresh GUID-named .wav file.
        /// </summary>
        public async Task<bool> StartRecognitionAsync()
        {
            if (!await _permissions.RequestPermissionAsync<Xamarin.Essentials.Permissions.Microphone>())
            {
                Error = _resources["SpeechToTextServiceErrorNoPermission"];
                return false;
            }

            Error = null;

            try
            {
                return await Task.Run(async () =>
                {
                    _targetFilePath =
                        await _fileStorageAdapter.GetLocalFilePathAsync(
                            LocalStorageDirectory.AudioRecords,
                            Guid.NewGuid().ToString() + ".wav");

                    await _recordingAdapter.StartRecordingAsync(_targetFilePath);

                    // Reports the recorder's actual state instead of assuming the start succeeded.
                    return IsRecognizing;
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Cannot start audio recording");

                Error = ex.Message;

                return false;
            }
        }

        /// <summary>
        /// The not-recording check sits outside the try, so it faults the returned task instead of
        /// setting Error.
        /// </summary>
        public Task<string> StopAndRecognizeAsync()
        {
            return Task.Run(async () =>
            {
                Error = null;

                if (!IsRecognizing)
                {
                    throw new InvalidOperationException("Start recording first");
                }

                try
                {
                    await _recordingAdapter.StopRecordingAsync();
                    // Connectivity is checked only after the recorder is stopped. When offline,
                    // the method returns null with the offline Error, and the finally block still
                    // deletes the file.
                    if (!CheckAvailability())
                    {
                        return null;
                    }

                    // The content type describes the file as 16 kHz PCM WAV, and the locale comes
                    // from LocaleCode.
                    var result = await _speechToTextService.RecognizeSpeechAsync(
                        _targetFilePath,
                        LocaleCode,
                        "audio/wav; codec=\"audio/pcm\"; samplerate=16000");

                    if (result != null && result.IsSuccess)
                    {
                        return result.DisplayText;
                    }
                    // On an unsuccessful result, the service's recognition status becomes the
                    // Error text and null is returned.
                    Error = result.RecognitionStatus;

                    return null;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Cannot stop audio recording and recognize text from speech");

                    Error = ex.Message;

                    return null;
                }
                finally
                {
                    // Runs on every path after the check, so a finished or failed session leaves
                    // neither a file nor a path behind.
                    await DeleteTargetFileAsync();
                }
            });
        }

        /// <summary>
        /// Discards the recording without recognizing it, returning true once the recorder has
        /// stopped.
        /// </summary>
        public Task<bool> StopAndCancelAsync()
        {
            return Task.Run(async () =>
            {
                Error = null;

                if (!IsRecognizing)
                {
                    throw new InvalidOperationException("Start recording first");
                }

                try
                {
                    await _recordingAdapter.StopRecordingAsync();

                    return true;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Cannot cancel audio recording");

                    Error = ex.Message;

                    return false;
                }
                finally
                {
                    await DeleteTargetFileAsync();
                }
            });
        }

        /// <summary>
        /// Sets a localized offline message as Error when there is no connection.
        /// </summary>
        public bool CheckAvailability()
        {
            if (!_connectivity.IsConnected())
            {
                Error = _resources["SpeechToTextServiceErrorOffline"];
                return false;
            }

            return true;
        }

        #region Private methods

        /// <summary>
        /// Example: the current culture de-AT is not listed, so the prefix search returns de-DE,
        /// and fr-FR returns fr-CA. A language with no listed entry falls back to de-DE. When
        /// several entries share the prefix, as with en-*, the one returned depends on the set's
        /// enumeration order.
        /// </summary>
        private string LocaleCode
        {
            get
            {
                // Try current locale
                var currentLocale = _localeAdapter.CurrentCultureInfo.ToString();

                if (_supportedLanguages.Contains(currentLocale))
                {
                    return currentLocale;
                }

                // Try any locale that starts with same two chars
                foreach (var lang in _supportedLanguages)
                {
                    if (lang[0] == currentLocale[0] && lang[1] == currentLocale[1])
                    {
                        return lang;
                    }
                }

                // Else set default one
                return _defaultLanguage;
            }
        }

        /// <summary>
        /// Deletion errors are only logged, so cleanup never replaces the caller's result. The path
        /// is cleared in every case.
        /// </summary>
        private async Task DeleteTargetFileAsync()
        {
            try
            {
                await _fileStorageAdapter.DeleteAsync(_targetFilePath);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Cannot delete file {0}", _targetFilePath);
            }

            _targetFilePath = null;
        }

        #endregion
    }
}
