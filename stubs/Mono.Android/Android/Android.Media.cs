// Stand-in for Mono.Android's Android.Media (Android is not available here): the microphone is the WAV file named by
// env STANDIN_MIC (16-bit PCM), played in real time into AudioRecord at the rate and channels asked for; with no
// STANDIN_MIC the microphone hears silence. Only the members the code uses.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Android.Runtime;

namespace Android.Media
{
    public enum ChannelIn
    {
        Default = 1,
        Stereo = 12,
        Mono = 16,
    }

    public enum Encoding
    {
        Default = 1,
        Pcm16bit = 2,
        Pcm8bit = 3,
        PcmFloat = 4,
    }

    public enum AudioSource
    {
        Default = 0,
        Mic = 1,
    }

    public enum State
    {
        Uninitialized = 0,
        Initialized = 1,
    }

    public enum RecordState
    {
        Stopped = 1,
        Recording = 3,
    }

    [Register("android/media/AudioManager", DoNotGenerateAcw = true)]
    public class AudioManager : Java.Lang.Object
    {
        public const string PropertyOutputSampleRate = "android.media.property.OUTPUT_SAMPLE_RATE";

        internal AudioManager() { }

        /// <summary>The device's output sample rate is 48 kHz.</summary>
        public string GetProperty(string key) => key == PropertyOutputSampleRate ? "48000" : null;
    }

    [Register("android/media/AudioRecord", DoNotGenerateAcw = true)]
    public class AudioRecord : Java.Lang.Object
    {
        readonly int _sampleRate;
        readonly int _channels;
        readonly short[] _source;
        readonly int _sourceChannels;
        readonly int _sourceRate;
        readonly object _lock = new object();
        Stopwatch _clock;
        long _framesDelivered;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            // Android also records 8-bit and float PCM, but this stub throws for any encoding
            // other than 16-bit PCM or Default, because its microphone gives only 16-bit samples.
            if (audioFormat != Encoding.Pcm16bit && audioFormat != Encoding.Default)
                throw new ArgumentException("Unsupported sample encoding " + audioFormat + ": the stand-in microphone gives 16-bit PCM.");
            _sampleRate = sampleRateInHz;
            _channels = channelConfig == ChannelIn.Stereo ? 2 : 1;
            // As on Android, a buffer below the minimum for this rate and channel count leaves the recorder uninitialized.
            if (bufferSizeInBytes < GetMinBufferSize(sampleRateInHz, channelConfig, audioFormat))
                return;
            var path = Environment.GetEnvironmentVariable("STANDIN_MIC");
            if (string.IsNullOrEmpty(path))
            {
                _source = new short[0];
                _sourceChannels = 1;
                _sourceRate = sampleRateInHz;
                State = State.Initialized;
            }
            else if (ReadWav(path, out _source, out _sourceChannels, out _sourceRate))
            {
                State = State.Initialized;
            }
        }

        public State State { get; }
        public RecordState RecordingState { get; private set; } = RecordState.Stopped;

        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat)
        {
            // Android gives a device-dependent size and an error code for unsupported arguments.
            // Here the encoding is ignored and every rate is accepted, so 48000 Hz stereo gives
            // 48000 / 25 * 2 * 2 = 7680 bytes.
            var channels = channelConfig == ChannelIn.Stereo ? 2 : 1;
            // 40 ms of audio.
            return sampleRateInHz / 25 * channels * 2;
        }

        public void StartRecording()
        {
            if (State != State.Initialized)
                throw new Java.Lang.IllegalStateException("startRecording() called on an uninitialized AudioRecord.");
            lock (_lock)
            {
                _clock = Stopwatch.StartNew();
                _framesDelivered = 0;
                RecordingState = RecordState.Recording;
            }
        }

        public void Stop()
        {
            if (State != State.Initialized)
                throw new Java.Lang.IllegalStateException("stop() called on an uninitialized AudioRecord.");
            lock (_lock)
            {
                RecordingState = RecordState.Stopped;
                Monitor.PulseAll(_lock);
            }
        }

        public void Release()
        {
            // Android leaves a released recorder uninitialized. Here State stays as it was, so
            // StartRecording and Read still work after Release.
            lock (_lock)
            {
                RecordingState = RecordState.Stopped;
                Monitor.PulseAll(_lock);
            }
        }

        /// <summary>
        /// Reads 16-bit little-endian samples as the microphone gives them: it waits until that much sound has been
        /// "heard" since StartRecording. After Stop it returns what is left at once (possibly 0).
        /// </summary>
        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            if (State != State.Initialized)
                return -3;
            // Android returns -2 when the offset and size fall outside the array. This stub does
            // not check them, so an out-of-range offset throws IndexOutOfRangeException once a
            // frame is written.
            var frameBytes = 2 * _channels;
            var wanted = sizeInBytes / frameBytes;
            int frames;
            long first;
            lock (_lock)
            {
                while (true)
                {
                    if (_clock == null)
                        return -3;
                    var heard = _clock.ElapsedMilliseconds * _sampleRate / 1000;
                    var available = heard - _framesDelivered;
                    if (available >= wanted || RecordingState != RecordState.Recording)
                    {
                        frames = (int)Math.Max(0, Math.Min(wanted, available));
                        break;
                    }
                    var waitMs = (int)Math.Max(1, (wanted - available) * 1000 / _sampleRate);
                    Monitor.Wait(_lock, waitMs);
                }
                first = _framesDelivered;
                _framesDelivered += frames;
            }
            for (var f = 0; f < frames; f++)
            {
                for (var c = 0; c < _channels; c++)
                {
                    var sample = SampleAt(first + f, c);
                    var at = offsetInBytes + f * frameBytes + c * 2;
                    audioData[at] = (byte)(sample & 0xff);
                    audioData[at + 1] = (byte)((sample >> 8) & 0xff);
                }
            }
            return frames * frameBytes;
        }

        /// <summary>The source sample for an output frame and channel (nearest frame; channels mixed or copied).</summary>
        short SampleAt(long outFrame, int channel)
        {
            var inFrame = outFrame * _sourceRate / _sampleRate;
            var frames = _source.Length / _sourceChannels;
            if (inFrame >= frames)
                return 0;
            if (_channels == _sourceChannels)
                return _source[inFrame * _sourceChannels + channel];
            if (_sourceChannels == 1)
                return _source[inFrame];
            var sum = 0;
            for (var c = 0; c < _sourceChannels; c++)
                sum += _source[inFrame * _sourceChannels + c];
            return (short)(sum / _sourceChannels);
        }

        static bool ReadWav(string path, out short[] samples, out int channels, out int rate)
        {
            samples = null;
            channels = 0;
            rate = 0;
            if (!File.Exists(path))
                return false;
            using (var reader = new BinaryReader(File.OpenRead(path)))
            {
                if (new string(reader.ReadChars(4)) != "RIFF")
                    return false;
                reader.ReadInt32();
                if (new string(reader.ReadChars(4)) != "WAVE")
                    return false;
                var bits = 0;
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    var id = new string(reader.ReadChars(4));
                    var size = reader.ReadInt32();
                    if (id == "fmt ")
                    {
                        var format = reader.ReadInt16();
                        channels = reader.ReadInt16();
                        rate = reader.ReadInt32();
                        reader.ReadInt32();
                        reader.ReadInt16();
                        bits = reader.ReadInt16();
                        if (format != 1 || bits != 16)
                            return false;
                        reader.BaseStream.Seek(size - 16 + (size & 1), SeekOrigin.Current);
                    }
                    else if (id == "data")
                    {
                        if (bits != 16 || channels == 0)
                            return false;
                        var count = (int)Math.Min(size, reader.BaseStream.Length - reader.BaseStream.Position) / 2;
                        samples = new short[count];
                        for (var i = 0; i < count; i++)
                            samples[i] = reader.ReadInt16();
                        return true;
                    }
                    else
                    {
                        reader.BaseStream.Seek(size + (size & 1), SeekOrigin.Current);
                    }
                }
            }
            return false;
        }
    }
}
