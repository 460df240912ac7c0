// Stand-in for MvvmCross.Forms (not served here): a Forms setup on Android. It keeps the application context,
// runs Xamarin.Forms' Forms.Init for the activity that started it, and presents through the Android presenter.
using Android.Content;
using MvvmCross.Forms.Core;
using MvvmCross.Forms.Platforms.Android.Presenters;
using MvvmCross.Forms.Presenters;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.ViewModels;
using AndroidForms = Xamarin.Forms.Platform.Android.Forms;

namespace MvvmCross.Forms.Platforms.Android.Core
{
    public abstract class MvxFormsAndroidSetup<TApplication, TFormsApplication> : MvxFormsSetup<TApplication, TFormsApplication>, IMvxAndroidSetup
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Xamarin.Forms.Application, new()
    {
        Context _context;

        /// <summary>The application's context (given by the singleton before initialization).</summary>
        protected Context ApplicationContext { get; private set; }

        public virtual void PlatformInitialize(Context context)
        {
            _context = context;
            ApplicationContext = context.ApplicationContext ?? context;
        }

        /// <summary>Forms is initialized with the context the setup was given (the starting activity).</summary>
        protected override void InitializeForms()
        {
            AndroidForms.Init(_context ?? ApplicationContext, null);
        }

        protected override IMvxAndroidViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxFormsAndroidViewPresenter(GetViewAssemblies(), FormsApplication);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);
            return presenter;
        }
    }
}
