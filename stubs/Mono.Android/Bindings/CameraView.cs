// Stand-in for the camera view Java library binding (Com.Google.Android.Cameraview; not available here): the camera
// is the image file named by env STANDIN_CAMERA; a picture is that image as JPEG bytes. Without STANDIN_CAMERA the
// device has no camera and Start fails. Only the members the code uses.
using System;
using System.Collections.Generic;
using System.IO;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace Com.Google.Android.Cameraview
{
    /// <summary>
    /// Imitates the camera view without hardware. Start only checks that the variable names an
    /// existing file and then notifies OnCameraOpened. TakePicture posts that file's bytes to
    /// OnPictureTaken on the main looper, re-encoding them as JPEG at quality 90 unless they
    /// already begin with a JPEG start marker.
    /// </summary>
    public enum FlashMode
    {
        Off = 0,
        On = 1,
        Torch = 2,
        Auto = 3,
        RedEye = 4,
    }

    [Register("com/google/android/cameraview/CameraView", DoNotGenerateAcw = true)]
    public class CameraView : FrameLayout
    {
        readonly List<Callback> _callbacks = new List<Callback>();

        public CameraView(Context context) : base(context) { }
        public CameraView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected CameraView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public bool IsCameraOpened { get; private set; }
        /// <summary>
        /// The flash mode is stored but never read here, so it has no effect.
        /// </summary>
        public int Flash { get; set; } = (int)FlashMode.Auto;

        public void AddCallback(Callback callback) => _callbacks.Add(callback);
        public void RemoveCallback(Callback callback) => _callbacks.Remove(callback);

        static string Source => System.Environment.GetEnvironmentVariable("STANDIN_CAMERA");

        public void Start()
        {
            var source = Source;
            if (string.IsNullOrEmpty(source) || !System.IO.File.Exists(source))
                throw new Java.Lang.Exception("Fail to connect to camera service (no camera: STANDIN_CAMERA names no image file)");
            if (IsCameraOpened)
                return;
            IsCameraOpened = true;
            foreach (var c in _callbacks.ToArray())
                c.OnCameraOpened(this);
        }

        public void Stop()
        {
            if (!IsCameraOpened)
                return;
            IsCameraOpened = false;
            foreach (var c in _callbacks.ToArray())
                c.OnCameraClosed(this);
        }

        /// <summary>Takes the picture; it arrives on the main looper as JPEG bytes.</summary>
        public void TakePicture()
        {
            if (!IsCameraOpened)
                throw new Java.Lang.IllegalStateException("Camera is not ready. Call start() before takePicture().");
            var data = Jpeg(Source);
            new Handler(Looper.MainLooper).Post(() =>
            {
                foreach (var c in _callbacks.ToArray())
                    c.OnPictureTaken(this, data);
            });
        }

        static byte[] Jpeg(string path)
        {
            var bytes = System.IO.File.ReadAllBytes(path);
            if (bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8)
                return bytes;
            var bitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length) ?? throw new Java.Lang.Exception("The camera image " + path + " cannot be read.");
            using (var stream = new MemoryStream())
            {
                bitmap.Compress(Bitmap.CompressFormat.Jpeg, 90, stream);
                bitmap.Recycle();
                return stream.ToArray();
            }
        }

        [Register("com/google/android/cameraview/CameraView$Callback", DoNotGenerateAcw = true)]
        public abstract class Callback : Java.Lang.Object
        {
            protected Callback() { }
            protected Callback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public virtual void OnCameraOpened(CameraView cameraView) { }
            public virtual void OnCameraClosed(CameraView cameraView) { }
            public virtual void OnPictureTaken(CameraView cameraView, byte[] data) { }
        }
    }
}
