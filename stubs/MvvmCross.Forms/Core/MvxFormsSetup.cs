// Stand-in for MvvmCross.Forms (not served here): the platform-neutral part of a Forms setup. The
// platform setup (Android) derives from it, runs Forms.Init in InitializeForms and supplies its
// presenter.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Base;
using MvvmCross.Core;
using MvvmCross.Forms.Presenters;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Xamarin.Forms;

namespace MvvmCross.Forms.Core
{
    /// <summary>
    /// What a platform host (the Forms activity) needs from the setup without knowing its type
    /// arguments.
    /// </summary>
    public interface IMvxFormsSetup
    {
        Application FormsApplication { get; }
    }

    public abstract class MvxFormsSetup<TApplication, TFormsApplication> : MvxSetup<TApplication>, IMvxFormsSetup
        where TApplication : class, IMvxApplication, new()
        where TFormsApplication : Application, new()
    {
        private bool _formsInitialized;
        private TFormsApplication _formsApplication;

        /// <summary>
        /// Created on first use, after Forms is initialized. The setup registers logging before it
        /// creates the presenter, so the application's constructor can resolve ILoggerFactory.
        /// </summary>
        public TFormsApplication FormsApplication
        {
            get
            {
                if (_formsApplication == null)
                {
                    EnsureFormsInitialized();
                    _formsApplication = new TFormsApplication();
                }

                return _formsApplication;
            }
        }

        Application IMvxFormsSetup.FormsApplication => FormsApplication;

        /// <summary>
        /// The platform's Forms.Init. Runs once, before the dispatcher is created.
        /// </summary>
        protected virtual void InitializeForms()
        {
        }

        protected void EnsureFormsInitialized()
        {
            if (!_formsInitialized)
            {
                _formsInitialized = true;
                InitializeForms();
            }
        }

        protected override IMvxMainThreadAsyncDispatcher CreateMainThreadDispatcher()
        {
            EnsureFormsInitialized();
            return new MvxFormsMainThreadDispatcher();
        }

        /// <summary>
        /// Without a platform presenter the Forms pages are the only views.
        /// </summary>
        protected override IMvxViewPresenter CreateViewPresenter()
        {
            var presenter = new MvxFormsViewPresenter(FormsApplication);
            Mvx.IoCProvider.RegisterSingleton<IMvxFormsViewPresenter>(presenter);
            return presenter;
        }

        public override IEnumerable<Assembly> GetViewAssemblies()
        {
            return base.GetViewAssemblies().Concat(new[] { typeof(TFormsApplication).Assembly }).Distinct();
        }
    }
}
