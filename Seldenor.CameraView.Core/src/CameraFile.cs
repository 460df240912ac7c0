/*
 * Pairs a file path with a delegate that opens a stream for it, so the stream is created only when
 * a caller asks for one. After disposal, both Path and GetStream throw ObjectDisposedException.
 */
using System;
using System.IO;

namespace Seldenor.CameraView.Core
{
    public class CameraFile : IDisposable
    {
        private bool _isDisposed;
        private Func<Stream> _streamGetter;
        private string _path;

        public string Path
        {
            get
            {
                if (_isDisposed)
                {
                    throw new ObjectDisposedException(null);
                }

                return _path;
            }
        }

        public CameraFile(string path, Func<Stream> streamGetter)
        {
            _streamGetter = streamGetter;
            _path = path;
        }

        public Stream GetStream()
        {
            if (_isDisposed)
            {
                throw new ObjectDisposedException(null);
            }

            // Each call runs the delegate again, so repeated calls may open separate streams.
            return _streamGetter.Invoke();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!_isDisposed)
            {
                _isDisposed = true;

                // Only an explicit Dispose clears the delegate; the finalizer path just sets the
                // flag.
                if (disposing)
                {
                    _streamGetter = null;
                }
            }
        }

        ~CameraFile()
        {
            Dispose(disposing: false);
        }
    }
}
