/*
 * Xamarin.Forms Android renderer that shows the shared camera page as an inflated layout with a
 * preview, a photo button and a flash toggle. OnElementChanged builds the layout once, and
 * OnLayout, OnResume and OnPause then stop the camera and queue a delayed start. A static,
 * lock-guarded Instance lets only one renderer hold the camera, and each start or stop checks it.
 * Camera events arrive through a GoogleCameraCallback: opening and closing show or hide the photo
 * button, and a taken picture is written to the cache directory and passed to the element's
 * TakePhotoCommand.
 */
using Android.Content;
using Android.Graphics;
using Android.Locations;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Com.Google.Android.Cameraview;
using Seldenor.CameraView.Core;
using Java.IO;
using Java.Lang;
using System;
using System.IO;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Math = System.Math;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Seldenor.CameraView.Core.CameraView), typeof(Seldenor.CameraView.Android.GoogleCameraViewRenderer))]

namespace Seldenor.CameraView.Android
{
    using CameraView = Com.Google.Android.Cameraview.CameraView;

    public class GoogleCameraViewRenderer : ViewRenderer<Core.CameraView, CameraView>
    {
        /// <summary>
        /// Returns the asset path of the icon font; set by Init and read by every constructor.
        /// </summary>
        private static Func<string> sfontAwesome;

        /// <summary>
        /// Shared by all renderers; read and written through Instance so that the lock is held.
        /// </summary>
        public static GoogleCameraViewRenderer _instance;
        public static object _instanceLock = new object();

        private readonly Typeface _typeface;
        /// <summary>
        /// Last bounds seen by OnLayout, so the camera restarts only when the size or position
        /// changes.
        /// </summary>
        private readonly global::Android.Graphics.Rect _lastSize;

        private global::Android.Views.View _view;
        private CameraView _cameraView;
        private GoogleCameraCallback _callback;
        private global::Android.Widget.Button _takePhotoButton;
        private TextView _flashIconTextView;
        private TextView _flashStatusTextView;
        private global::Android.Views.View _flashToggleView;
        private global::Android.OS.Handler _cameraStartHandler;
        private Java.Lang.Runnable _cameraStartRunnable;

        public static void Init(Func<string> fontAwesome)
        {
            sfontAwesome = fontAwesome;
        }

        public static GoogleCameraViewRenderer Instance
        {
            get
            {
                lock (_instanceLock)
                { return _instance; }
            }
            private set
            {
                lock (_instanceLock)
                { _instance = value; }
            }
        }

        /// <summary>
        /// Throws unless Init ran first, because the typeface is loaded from the asset path that
        /// Init's function returns.
        /// </summary>
        public GoogleCameraViewRenderer(Context context) : base(context)
        {
            if (sfontAwesome == null)
            {
                throw new InvalidOperationException("You should call Init() first");
            }

            _typeface = Typeface.CreateFromAsset(context.Assets, sfontAwesome());
            _lastSize = new global::Android.Graphics.Rect();
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                StopCameraView();

                _cameraView.RemoveCallback(_callback);
            }

            base.Dispose(disposing);
        }

        protected override void OnElementChanged(ElementChangedEventArgs<Core.CameraView> e)
        {
            base.OnElementChanged(e);

            // Builds the layout only when an element is attached with no previous one, so it is
            // not built a second time for the same renderer.
            if (e.OldElement != null || Element == null)
                return;

            InitializeCameraView();
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);

            // When any edge differs from the stored bounds, the bounds are saved and the camera is
            // stopped and queued to start again.
            if ((_lastSize.Left != l) ||
                (_lastSize.Top != t) ||
                (_lastSize.Right != r) ||
                (_lastSize.Bottom != b))
            {
                _lastSize.Left = l;
                _lastSize.Top = t;
                _lastSize.Right = r;
                _lastSize.Bottom = b;

                StopCameraView();
                StartCameraView();
            }

            // Gives the inflated view exactly the renderer's size; for example l=0 and r=1080
            // measure and lay it out 1080 pixels wide, at 0,0 relative to the renderer.
            int msw = MeasureSpec.MakeMeasureSpec(r - l, MeasureSpecMode.Exactly);
            int msh = MeasureSpec.MakeMeasureSpec(b - t, MeasureSpecMode.Exactly);
            _view.Measure(msw, msh);
            _view.Layout(0, 0, r - l, b - t);
        }

        /// <summary>
        /// With no argument, cycles the flash: Auto goes to Off, Off goes to On, and any other
        /// value goes to Auto. The status label then shows the mode that is now set, or empty text
        /// for a mode it doesn't know.
        /// </summary>
        private void ToggleFlashlightOption(int? mode = null)
        {
            _cameraView.Flash = (int)((mode != null) ? mode : (_cameraView.Flash == (int)FlashMode.Auto ? (int)FlashMode.Off : _cameraView.Flash == (int)FlashMode.Off ? (int)FlashMode.On : (int)FlashMode.Auto));

            switch (_cameraView.Flash)
            {
                case (int)FlashMode.Auto:
                    _flashStatusTextView.Text = Resources.GetString(Resource.String.camera_flash_auto);
                    break;

                case (int)FlashMode.Off:
                    _flashStatusTextView.Text = Resources.GetString(Resource.String.camera_flash_off);
                    break;

                case (int)FlashMode.On:
                    _flashStatusTextView.Text = Resources.GetString(Resource.String.camera_flash_on);
                    break;

                default:
                    _flashStatusTextView.Text = string.Empty;
                    break;
            }
        }

        private void InitializeCameraView()
        {
            // Context must be an Activity; the cast throws otherwise.
            var activity = (global::Android.App.Activity)Context;

            // Inflated without attaching to the parent, then added once with AddView below.
            _view = activity.LayoutInflater.Inflate(Resource.Layout.GoogleCameraLayout, this, false);

            _takePhotoButton = _view.FindViewById<global::Android.Widget.Button>(Resource.Id.camera_button_takePhoto);
            _flashIconTextView = _view.FindViewById<TextView>(Resource.Id.camera_label_flashIcon);
            _flashStatusTextView = _view.FindViewById<TextView>(Resource.Id.camera_label_flashStatus);
            _flashToggleView = _view.FindViewById<global::Android.Views.View>(Resource.Id.camera_view_flashToggle);
            _cameraView = _view.FindViewById<CameraView>(Resource.Id.camera_preview);

            // Kept hidden until Handle_CameraOpened shows it, so a photo can't be requested before
            // the camera is open.
            _takePhotoButton.Visibility = ViewStates.Gone;
            _takePhotoButton.Click += (object sender, EventArgs args) =>
            {
                TakePhoto();
            };
            _takePhotoButton.Typeface = _typeface;
            _takePhotoButton.Text = "\uF030";
            _takePhotoButton.SetTextSize(ComplexUnitType.Dip, 28);


            _flashToggleView.Click += (object sender, EventArgs args) =>
            {
                ToggleFlashlightOption();
            };

            _flashIconTextView.Typeface = _typeface;
            _flashIconTextView.Text = "\uF0E7";
            _flashIconTextView.SetTextSize(ComplexUnitType.Dip, 16);

            _callback = new GoogleCameraCallback();
            _callback.CameraClosed += Handle_CameraClosed;
            _callback.CameraOpened += Handle_CameraOpened;
            _callback.PictureTaken += Handle_PictureTaken;
            // Routes the library's camera events to the three handlers below.
            _cameraView.AddCallback(_callback);

            AddView(_view);

            // A Handler made without a Looper posts to the current thread's Looper, so the queued
            // start runs on that thread.
            _cameraStartHandler = new Handler();
            _cameraStartRunnable = new Runnable(InternalStartCameraView);
        }

        private void InternalStartCameraView()
        {
            try
            {
                // Only one renderer may hold the camera at a time; a second start is logged by the
                // catch below and leaves the camera untouched. A paused renderer is still the instance.
                if (Instance != null && Instance != this)
                    throw new InvalidOperationException("It is not allowed to have two CameraPage at the same time.");

                Instance = this;

                _cameraView.Start();
                // Forces the flash to Auto on each start and refreshes the status label to
                // match it.
                ToggleFlashlightOption((int)FlashMode.Auto);
            }
            catch (System.Exception ex)
            {
                Log.Error("GoogleCameraView", "Cannot start the camera: " + ex);
            }
        }

        private void StartCameraView()
        {
            // Queues the start half a second later instead of starting at once; StopCameraView
            // removes it if it has not run yet.
            _cameraStartHandler.PostDelayed(_cameraStartRunnable, 500);
        }

        private void StopCameraView()
        {
            try
            {
                // Drops a start that is still queued, so it can't reopen the camera after this
                // stop.
                _cameraStartHandler.RemoveCallbacks(_cameraStartRunnable);

                // Stops the camera only when this renderer holds the instance, and then clears it
                // so a later start can succeed.
                if (Instance == this)
                {
                    Log.Debug("GoogleCameraView", "RemoveCameraView");
                    _cameraView.Stop();
                    Instance = null;
                }
            }
            catch (System.Exception ex)
            {
                Log.Error("GoogleCameraView", "Cannot stop the camera: " + ex);
            }
        }

        public void OnResume()
        {
            // Goes through the same delayed start as a layout change.
            StartCameraView();
        }

        public void OnPause()
        {
            StopCameraView();
            // Stays the instance while paused, so that FormsActivity.OnResume starts it again.
            Instance = this;
        }

        private void TakePhoto()
        {
            try
            {
                // Only requests the picture; the bytes come back through the callback's
                // PictureTaken event to Handle_PictureTaken.
                _cameraView?.TakePicture();
            }
            catch (System.Exception ex)
            {
                Log.Error("GoogleCameraView", "Cannot take a picture: " + ex);
            }
        }

        void Handle_CameraClosed(object sender, CameraView e)
        {
            // Hides the photo button whenever the camera closes, until it opens again.
            _takePhotoButton.Visibility = ViewStates.Gone;
        }

        void Handle_CameraOpened(object sender, CameraView e)
        {
            _takePhotoButton.Visibility = ViewStates.Visible;
        }

        void Handle_PictureTaken(object sender, (CameraView cameraView, byte[] data) arg)
        {
            // Uses one fixed file name in the cache directory, so each new picture overwrites the
            // last.
            var file = new global::Java.IO.File(Context.CacheDir, "last_camera_photo.jpg");

            try
            {
                using (var fs = new FileOutputStream(file))
                {
                    fs.Write(arg.data);
                }

                // The CameraFile gets the path and a function that opens the saved file on each
                // call, so the command can read it later.
                var photo = new CameraFile(file.AbsolutePath, () => System.IO.File.Open(file.AbsolutePath, FileMode.Open));

                // A missing command leaves the picture saved but unused; errors from writing or
                // from the command are only logged.
                Element.TakePhotoCommand?.Execute(photo);
            }
            catch (System.Exception ex)
            {
                Log.Error("GoogleCameraView", $"Failed saving photo: {ex}");
            }
        }
    }
}
