/*
 * Records stereo 16-bit PCM from the microphone into a WAV file. StartRecordingAsync opens an
 * AudioRecord and starts a background task that streams raw buffers into a temporary file beside
 * the target. StopRecordingAsync ends that loop, waits for it and releases the recorder. It then
 * builds the final file from a 44-byte WAV header followed by the temporary file's bytes. The
 * recorder, paths, sample rate and buffer size are instance fields shared by these steps, so start
 * and stop must alternate on one instance.
 */
using System;
using System.Threading.Tasks;
using Android.Media;
using Microsoft.Extensions.Logging;
using MvvmCross;
using BrineVio.Core.Adapters;
using BrineVio.Droid.Helpers;

namespace BrineVio.Droid.Adapters
{
    [Preserve(AllMembers = true)]
    public class AudioRecordingAdapter : IAudioRecordingAdapter
    {
        private readonly ILogger<AudioRecordingAdapter> _logger;

        /// <summary>
        /// Bits per sample; it feeds the byte rate, the block align and the bits-per-sample field
        /// of the header.
        /// </summary>
        private const int _recorderBpp = 16;

        private string _targetFilePath;
        /// <summary>
        /// Raw PCM goes here while recording; the target path receives the WAV only at stop, and
        /// this file is deleted after the copy.
        /// </summary>
        private string TempFilePath => _targetFilePath + ".tmp";
        private AudioRecord _recorder;
        /// <summary>
        /// Set by the calling thread and polled by the writer loop; setting it to false is what
        /// ends the loop.
        /// </summary>
        private bool _isRecording;
        private System.Threading.CancellationTokenSource _cancellationTokenSource;
        private Task _writerTask;
        private int _bufferSize;
        private int _sampleRate;

        public AudioRecordingAdapter(ILogger<AudioRecordingAdapter> logger)
        {
            _logger = logger;
        }

        public bool IsRecording => _isRecording;

        public Task<bool> StartRecordingAsync(string targetFilePath)
        {
            // A second start while a recorder exists throws before the running recording's path
            // and sample rate are overwritten.
            if (_recorder != null)
            {
                throw new InvalidOperationException("Active recording is running.");
            }
            _targetFilePath = targetFilePath ?? throw new ArgumentNullException(nameof(targetFilePath));

            var context = Xamarin.Essentials.Platform.CurrentActivity;
            var audioManager = (AudioManager)context.GetSystemService(Android.Content.Context.AudioService);
            // Uses the device's native output sample rate where the API level exposes
            // AudioManager.GetProperty; otherwise, or when that reports 0, it falls back to 44100
            // Hz.
            _sampleRate = ApiHelper.HasAudioManagerGetProperty ? int.Parse(audioManager.GetProperty(AudioManager.PropertyOutputSampleRate)) : 0;
            if (_sampleRate == 0)
            {
                _sampleRate = 44100;
            }

            // The buffer size is queried for the stereo recorder below; the WAV header assumes two
            // channels.
            _bufferSize = AudioRecord.GetMinBufferSize(_sampleRate, ChannelIn.Stereo, Encoding.Pcm16bit);
            _recorder = new AudioRecord(
              AudioSource.Mic,
              _sampleRate,
              ChannelIn.Stereo,
              Encoding.Pcm16bit,
              _bufferSize);
            _recorder.StartRecording();
            _isRecording = true;
            _cancellationTokenSource = new System.Threading.CancellationTokenSource();
            // The writer runs on the thread pool; the loop stops through _isRecording, not through
            // the token.
            _writerTask = Task.Run(() =>
            {
                WriteAudioDataToFile();
            }, _cancellationTokenSource.Token);
            // Reports true once recording has begun; the task is already complete when returned.
            return Task.FromResult(_isRecording);
        }

        private void WriteAudioDataToFile()
        {
            // One buffer of the minimum size is reused for every read.
            byte[] data = new byte[_bufferSize];
            Java.IO.FileOutputStream outputStream = null;
            // If the temporary file cannot be opened, the error is logged and the method returns
            // without reading any audio.
            try
            {
                outputStream = new Java.IO.FileOutputStream(TempFilePath);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Cannot open " + _targetFilePath);
            }

            if (outputStream != null)
            {
                while (_isRecording)
                {
                    try
                    {
                        // Read blocks until audio is available; zero or negative results are
                        // skipped, and exceptions are logged so one failed read does not end the
                        // loop.
                        int bytesRead = _recorder.Read(data, 0, _bufferSize);
                        if (bytesRead > 0)
                        {
                            outputStream.Write(data, 0, bytesRead);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Cannot write recording data");
                    }
                }

                try
                {
                    outputStream.Close();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Cannot close output stream");
                }
            }
        }

        public Task<bool> StopRecordingAsync()
        {
            // Throws when nothing is recording, so a stop without a start never reaches the
            // recorder.
            if (!_isRecording)
            {
                throw new InvalidOperationException("Start recording first.");
            }
            // Order matters: the recorder is stopped, the background loop writes its last buffer
            // and closes the stream, and only then is the recorder released and the file copied.
            _recorder.Stop();
            _isRecording = false;
            _writerTask.Wait();
            _cancellationTokenSource.Cancel();
            _recorder.Release();
            _recorder = null;
            CopyWaveFile(TempFilePath, _targetFilePath);
            return Task.FromResult(true);
        }

        private void CopyWaveFile(string tempFile, string permanentFile)
        {
            Java.IO.FileInputStream inputStream = null;
            Java.IO.FileOutputStream outputStream = null;

            // These starting values are replaced once the temporary file's size is known; the RIFF
            // size is the audio length plus 36, which is the 44-byte header minus the 8 bytes of
            // the RIFF id and size fields.
            long totalAudioLen = 0;
            long totalDataLen = totalAudioLen + 36;
            int channels = 2;
            // Bytes per second: 16 bits × 44100 Hz × 2 channels / 8 = 176400 at the fallback rate.
            long byteRate = _recorderBpp * _sampleRate * channels / 8;

            byte[] data = new byte[_bufferSize];
            try
            {
                inputStream = new Java.IO.FileInputStream(tempFile);
                outputStream = new Java.IO.FileOutputStream(permanentFile);
                totalAudioLen = inputStream.Channel.Size();
                totalDataLen = totalAudioLen + 36;
                _logger.LogDebug("File size: " + totalDataLen);

                WriteWaveFileHeader(outputStream, totalAudioLen, totalDataLen, _sampleRate, channels, byteRate);
                int bytesRead;
                while ((bytesRead = inputStream.Read(data)) != -1)
                {
                    outputStream.Write(data, 0, bytesRead);
                }
            }
            finally
            {
                inputStream?.Close();
                outputStream?.Close();
                DeleteTempFile();
            }
        }

        /// <summary>
        /// Writes the 44-byte PCM WAV header. Every multi-byte field is little-endian, lowest byte
        /// first: a sampleRate of 44100 (0xAC44) becomes the bytes 0x44, 0xAC, 0, 0.
        /// </summary>
        private void WriteWaveFileHeader(Java.IO.FileOutputStream outputStream, long audioLength, long dataLength, long sampleRate, int channels, long byteRate)
        {
            byte[] header = new byte[44];


            header[0] = Convert.ToByte('R'); // RIFF/WAVE header
            header[1] = Convert.ToByte('I');
            header[2] = Convert.ToByte('F');
            header[3] = Convert.ToByte('F');
            // The RIFF size field holds 32 bits, so only the low four bytes of dataLength are
            // stored.
            header[4] = (byte)(dataLength & 0xff);
            header[5] = (byte)((dataLength >> 8) & 0xff);
            header[6] = (byte)((dataLength >> 16) & 0xff);
            header[7] = (byte)((dataLength >> 24) & 0xff);
            header[8] = Convert.ToByte('W');
            header[9] = Convert.ToByte('A');
            header[10] = Convert.ToByte('V');
            header[11] = Convert.ToByte('E');
            header[12] = Convert.ToByte('f'); // 'fmt ' chunk
            header[13] = Convert.ToByte('m');
            header[14] = Convert.ToByte('t');
            header[15] = (byte)' ';
            header[16] = _recorderBpp; // 4 bytes: size of 'fmt ' chunk
            header[17] = 0;
            header[18] = 0;
            header[19] = 0;
            header[20] = 1; // format = 1
            header[21] = 0;
            header[22] = Convert.ToByte(channels);
            header[23] = 0;
            header[24] = (byte)(sampleRate & 0xff);
            header[25] = (byte)((sampleRate >> 8) & 0xff);
            header[26] = (byte)((sampleRate >> 16) & 0xff);
            header[27] = (byte)((sampleRate >> 24) & 0xff);
            header[28] = (byte)(byteRate & 0xff);
            header[29] = (byte)((byteRate >> 8) & 0xff);
            header[30] = (byte)((byteRate >> 16) & 0xff);
            header[31] = (byte)((byteRate >> 24) & 0xff);
            // Bytes per sample frame: 2 channels × 16 bits / 8 = 4.
            header[32] = (byte)(2 * _recorderBpp / 8); // block align
            header[33] = 0;
            header[34] = Convert.ToByte(_recorderBpp);
            header[35] = 0;
            header[36] = Convert.ToByte('d');
            header[37] = Convert.ToByte('a');
            header[38] = Convert.ToByte('t');
            header[39] = Convert.ToByte('a');
            header[40] = (byte)(audioLength & 0xff);
            header[41] = (byte)((audioLength >> 8) & 0xff);
            header[42] = (byte)((audioLength >> 16) & 0xff);
            header[43] = (byte)((audioLength >> 24) & 0xff);

            outputStream.Write(header, 0, 44);
        }

        /// <summary>
        /// Deletion failures are logged rather than thrown, so inside the copy's finally they do
        /// not replace the copy's own outcome.
        /// </summary>
        private void DeleteTempFile()
        {
            try
            {
                var file = new Java.IO.File(TempFilePath);
                file.Delete();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Cannot delete temporary file");
            }
        }
    }
}
