// Stand-in for Xamarin.Forms' FormsAppCompatActivity (not usable here): LoadApplication makes the Forms
// application current, shows its main page (again whenever MainPage changes) as the activity's content, and
// passes the activity's lifecycle on to the application (start, sleep, resume) and the back key to the pages.
using System;
using System.ComponentModel;
using Android.Content.Res;
using Android.OS;
using AndroidX.AppCompat.App;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : AppCompatActivity
    {
        Xamarin.Forms.Application _application;
        Platform _platform;
        bool _activityStarted;
        bool _started;
        bool _stopped;

        public FormsAppCompatActivity()
        {
        }

        /// <summary>Layout of the tabs of tabbed pages.</summary>
        public static int TabLayoutResource { get; set; }

        /// <summary>Layout of the toolbar of navigation pages (inflated to an AndroidX Toolbar).</summary>
        public static int ToolbarResource { get; set; }

        /// <summary>The platform showing the application's pages (null before LoadApplication).</summary>
        public Platform FormsPlatform => _platform;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        protected void LoadApplication(Xamarin.Forms.Application application)
        {
            if (application == null)
                throw new ArgumentNullException(nameof(application));
            if (!Forms.IsInitialized)
                throw new InvalidOperationException("Call Forms.Init (context, bundle) before LoadApplication.");

            if (_application != null)
                _application.PropertyChanged -= HandleApplicationPropertyChanged;

            _application = application;
            Xamarin.Forms.Application.SetCurrentApplication(application);
            application.PropertyChanged += HandleApplicationPropertyChanged;

            if (_platform == null)
            {
                _platform = new Platform(this);
                SetContentView(_platform.View);
            }
            _platform.SetPage(application.MainPage);

            // An activity already started starts the application at once.
            if (_activityStarted)
                SendStart();
        }

        void HandleApplicationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Xamarin.Forms.Application.MainPage))
                _platform?.SetPage(_application.MainPage);
        }

        void SendStart()
        {
            if (_started || _application == null)
                return;
            _started = true;
            _application.SendStart();
        }

        protected override void OnStart()
        {
            base.OnStart();
            _activityStarted = true;

            if (_stopped)
            {
                _stopped = false;
                _application?.SendResume();
            }
            else
            {
                SendStart();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            _activityStarted = false;

            if (_application != null && _started)
            {
                _stopped = true;
                _application.SendSleep();
            }
        }

        public override void OnBackPressed()
        {
            if (_platform != null && _platform.SendBackButtonPressed())
                return;
            base.OnBackPressed();
        }

        public override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            Device.Info.CurrentOrientation = newConfig.Orientation == Orientation.Landscape ? Internals.DeviceOrientation.Landscape : Internals.DeviceOrientation.Portrait;
            _platform?.View.RequestLayout();
        }

        protected override void OnDestroy()
        {
            if (_application != null)
                _application.PropertyChanged -= HandleApplicationPropertyChanged;
            _platform?.SetPage(null);
            base.OnDestroy();
        }
    }
}
