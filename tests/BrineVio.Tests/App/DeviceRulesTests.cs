/*
 * Checks how the pictures and speech view models behave when the device is offline, refuses a
 * permission or has an older Android level. It also checks which of two camera views keeps the
 * camera. Each test builds the app through AppFixture and then registers its own IConnectivity,
 * IExtendedUserDialogs or IPermissions before constructing the view model, so the view model
 * resolves the test's object. The Device class records every permission check and request in
 * order, and Dialogs collects the toasts and open dialogs that the assertions read. The
 * STANDIN_SDK and STANDIN_CAMERA environment variables set by a test are cleared in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using BrineVio.Core.Adapters;
using BrineVio.Core.Models.Dialogs;
using BrineVio.Core.ViewModels.Projects.MeasurementData;
using BrineVio.Core.ViewModels.Speech;
using BrineVio.Core.Views.Pages.Camera;
using BrineVio.Tests.Support;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Navigation;
using Rg.Plugins.Popup.Services;
using Seldenor.CameraView.Android;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms.Platform.Android;
using Xunit;
using static BrineVio.Core.Views.PulsatorView;
using CameraView = Seldenor.CameraView.Core.CameraView;

namespace BrineVio.Tests.App
{
    /// <summary>
    /// Offline and permission states the stand-in device does not produce, met by the view models that check them.
    /// </summary>
    public class DeviceRulesTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for each test, so these fields start empty in
        /// every test.
        /// </summary>
        private readonly Dialogs _dialogs = new Dialogs();
        private readonly Device _device = new Device();

        /// <summary>
        /// xUnit calls this after each test, so a later test does not inherit the SDK level or the
        /// camera file set by an earlier one.
        /// </summary>
        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STANDIN_SDK", null);
            Environment.SetEnvironmentVariable("STANDIN_CAMERA", null);
        }

        [Fact]
        public void SpeechPageOfflineShowsTheOfflineErrorAndDoesNotListen() => AppFixture.Run(() =>
        {
            AppFixture.StartSetup();
            // This is registered after StartSetup and before IoCConstruct, so the view model built
            // on the next line gets the offline connectivity.
            Mvx.IoCProvider.RegisterSingleton<IConnectivity>(new Offline());
            var vm = Mvx.IoCProvider.IoCConstruct<SpeechToTextViewModel>();

            vm.ViewAppearing();
            vm.ViewAppeared();

            Assert.Equal(vm.Resources["SpeechToTextServiceErrorOffline"], vm.Error);
            Assert.Equal(PulsatorMode.Off, vm.PulsatorMode);
            // The lambda has no await, so it returns a completed task to satisfy the
            // Task-returning delegate AppFixture.Run takes.
            return Task.CompletedTask;
        });

        [Fact]
        public void RefusedStoragePermissionShowsTheErrorToast() => AppFixture.Run(async () =>
        {
            // Granted is empty, so the check returns Denied and the view model asks, and the
            // request is refused: two calls, then one error toast.
            _device.Refused = typeof(Permissions.StorageRead);
            var vm = PicturesPage();

            await ((IMvxAsyncCommand)vm.PictureRequestedCommand).ExecuteAsync();

            Assert.Equal(new[] { "check StorageRead", "request StorageRead" }, _device.Calls);
            var toast = Assert.Single(_dialogs.Toasts);
            Assert.Equal(vm.Resources["ProjectDataPageErrorNoStoragePermission"], toast.Message);
            // Colours are compared through ToArgb because System.Drawing.Color equality also
            // compares the colour's name, so Color.White would not equal an unnamed white.
            Assert.Equal(Color.White.ToArgb(), toast.MessageTextColor?.ToArgb());
            Assert.Equal(Color.FromArgb(183, 28, 28).ToArgb(), toast.BackgroundColor?.ToArgb());
        });

        [Fact]
        public void CameraBelowAndroid10AlsoNeedsStorageWrite() => AppFixture.Run(async () =>
        {
            // At level 28, Camera is already granted and needs no request. StorageWrite is
            // checked, found Denied, requested and refused, which gives the camera-permission
            // toast.
            Environment.SetEnvironmentVariable("STANDIN_SDK", "28");
            _device.Granted.Add(typeof(Permissions.Camera));
            _device.Refused = typeof(Permissions.StorageWrite);
            var vm = PicturesPage(camera: true);

            await PickCamera(vm);

            Assert.Equal(new[] { "check Camera", "check StorageWrite", "request StorageWrite" }, _device.Calls);
            Assert.Equal(vm.Resources["ProjectDataPageErrorNoCameraPermission"], Assert.Single(_dialogs.Toasts).Message);
        });

        [Fact]
        public void CameraFromAndroid10NeedsOnlyTheCamera() => AppFixture.Run(async () =>
        {
            // At level 29 only the camera is checked. The StorageWrite refusal is never reached,
            // so the camera popup opens and no toast is shown.
            Environment.SetEnvironmentVariable("STANDIN_SDK", "29");
            _device.Granted.Add(typeof(Permissions.Camera));
            _device.Refused = typeof(Permissions.StorageWrite);
            var vm = PicturesPage(camera: true);
            // The popup count is taken first, so the new camera page is found at that index
            // whatever popups are already open.
            var popups = PopupNavigation.Instance.PopupStack.Count;

            var picking = PickCamera(vm);
            await AppFixture.Until(() => PopupNavigation.Instance.PopupStack.Count > popups);
            var camera = Assert.IsType<CameraPage>(PopupNavigation.Instance.PopupStack[popups]);
            // Closing the camera page through the navigation service is what lets the picking
            // command finish.
            await Mvx.IoCProvider.Resolve<IMvxNavigationService>().Close(camera.ViewModel, null);
            await picking;

            Assert.Equal(new[] { "check Camera" }, _device.Calls);
            Assert.Empty(_dialogs.Toasts);
        });

        [Fact]
        public void ASecondCameraViewLeavesTheCameraToTheFirst() => AppFixture.Run(async () =>
        {
            // Only the setup and the camera file are needed here; the view model is not used.
            PicturesPage(camera: true);
            var instrumentation = new Instrumentation();
            var activity = instrumentation.NewActivity(typeof(Activity), (Application)Application.Context, new Intent("android.intent.action.MAIN"));
            // The renderers need an Android activity as their context, so one is created and
            // started through Instrumentation.
            instrumentation.CallActivityOnCreate(activity, null);
            async Task<IVisualElementRenderer> Camera()
            {
                var renderer = Xamarin.Forms.Platform.Android.Platform.CreateRendererWithContext(new CameraView(), activity);
                renderer.View.Layout(0, 0, 400, 300);
                await Task.Delay(700);
                return renderer;
            }

            var first = await Camera();
            (await Camera()).Dispose();

            // The second renderer was disposed; the first one must still be the instance that owns
            // the camera.
            Assert.Same(first, GoogleCameraViewRenderer.Instance);
            first.Dispose();
        });

        private MeasurementPicturesViewModel PicturesPage(bool camera = false)
        {
            if (camera)
            {
                var file = Path.Combine(Repo.TempFolder(), "camera.jpg");
                // Four bytes, the JPEG start-of-image and end-of-image markers, are enough to give
                // STANDIN_CAMERA an existing file to point at.
                File.WriteAllBytes(file, new byte[] { 0xFF, 0xD8, 0xFF, 0xD9 });
                Environment.SetEnvironmentVariable("STANDIN_CAMERA", file);
            }
            AppFixture.StartSetup();
            Mvx.IoCProvider.RegisterSingleton<IExtendedUserDialogs>(_dialogs);
            Mvx.IoCProvider.RegisterSingleton<IPermissions>(_device);
            var vm = Mvx.IoCProvider.IoCConstruct<MeasurementPicturesViewModel>();
            vm.Prepare(new MeasurementPicturesViewModel.InData("1"));
            return vm;
        }

        /// <summary>
        /// The command is started but not awaited yet, because it waits on the source dialog. Once
        /// a dialog is open, the camera choice is pressed by its resource text, and only then can
        /// the command finish.
        /// </summary>
        private async Task PickCamera(MeasurementPicturesViewModel vm)
        {
            var picking = ((IMvxAsyncCommand)vm.PictureRequestedCommand).ExecuteAsync();
            await AppFixture.Until(() => _dialogs.Open.Count > 0);
            _dialogs.Open[0].Press(vm.Resources["ProjectDataPageCamera"]);
            await picking;
        }

        private sealed class Dialogs : HostUserDialogs, IExtendedUserDialogs
        {
            /// <summary>
            /// Any ConfirmAsync call fails the test with NotSupportedException.
            /// </summary>
            public Task<string> ConfirmAsync(ExtendedConfirmConfig config, CancellationToken? cancelToken = null) =>
                throw new NotSupportedException();
        }

        private sealed class Offline : IConnectivity
        {
            public NetworkAccess NetworkAccess => NetworkAccess.None;
        }

        /// <summary>The user's answers: permissions given earlier, and the one refused when asked.</summary>
        private sealed class Device : IPermissions
        {
            /// <summary>
            /// Entries are "check " or "request " followed by the permission type's name, in call
            /// order.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public readonly HashSet<Type> Granted = new HashSet<Type>();
            public Type Refused;

            public Task<PermissionStatus> CheckStatusAsync<T>() where T : Permissions.BasePermission, new()
            {
                Calls.Add("check " + typeof(T).Name);
                return Task.FromResult(Granted.Contains(typeof(T)) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }

            public Task<PermissionStatus> RequestAsync<T>() where T : Permissions.BasePermission, new()
            {
                Calls.Add("request " + typeof(T).Name);
                // Refused is null unless a test sets it, and then every request is granted.
                return Task.FromResult(typeof(T) == Refused ? PermissionStatus.Denied : PermissionStatus.Granted);
            }
        }
    }
}
