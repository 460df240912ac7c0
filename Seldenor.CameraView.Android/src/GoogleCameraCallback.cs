/*
 * Turns the camera library's callback overrides into C# events, so the renderer can subscribe to
 * camera open, close and picture events; each override only raises its event with this callback as
 * sender, and does nothing when no handler is attached.
 */
using System;
using Com.Google.Android.Cameraview;

namespace Seldenor.CameraView.Android
{
    using CameraView = Com.Google.Android.Cameraview.CameraView;

    public class GoogleCameraCallback : CameraView.Callback
    {
        public event EventHandler<CameraView> CameraClosed;
        public event EventHandler<CameraView> CameraOpened;
        /// <summary>
        /// Carries the view and the picture bytes as one tuple, because an EventHandler passes a
        /// single argument.
        /// </summary>
        public event EventHandler<(CameraView cameraView, byte[] data)> PictureTaken;

        public override void OnCameraClosed(CameraView cameraView)
        {
            CameraClosed?.Invoke(this, cameraView);
        }

        public override void OnCameraOpened(CameraView cameraView)
        {
            CameraOpened?.Invoke(this, cameraView);
        }

        public override void OnPictureTaken(CameraView cameraView, byte[] data)
        {
            PictureTaken?.Invoke(this, (cameraView, data));
        }
    }
}
