// Stand-in for MvvmCross (not served here): the platform-neutral start of the framework. Platform
// setups (Forms, then Android) derive from it and supply the UI-thread dispatcher and the presenter.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Logging;
using MvvmCross.Base;
using MvvmCross.IoC;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using MvvmCross.Views;

namespace MvvmCross.Core
{
    public abstract class MvxSetup
    {
        private readonly object _initializeLock = new object();

        public bool IsInitialized { get; private set; }

        protected IMvxIoCProvider IoCProvider { get; private set; }

        /// <summary>
        /// Runs Initialize once, whichever thread asks first.
        /// </summary>
        public void EnsureInitialized()
        {
            lock (_initializeLock)
            {
                if (!IsInitialized)
                {
                    Initialize();
                    IsInitialized = true;
                }
            }
        }

        /// <summary>
        /// The order: container; logging (CreateLogProvider, CreateLogFactory; ILoggerFactory and
        /// ILogger&lt;T&gt;); UI-thread dispatcher; view-model loader and view lookup container;
        /// InitializeFirstChance; the presenter (CreateViewPresenter) and the navigation service;
        /// the lookup from InitializeLookupDictionary; the core app (built through the container,
        /// registered as IMvxApplication, then its Initialize); InitializeLastChance.
        /// </summary>
        protected virtual void Initialize()
        {
            IoCProvider = CreateIocProvider();
            IoCProvider.RegisterSingleton(IoCProvider);
            InitializeLogging(IoCProvider);

            IoCProvider.RegisterSingleton<IMvxMainThreadAsyncDispatcher>(CreateMainThreadDispatcher());
            IoCProvider.RegisterSingleton<IMvxViewModelLoader>(new MvxViewModelLoader());
            IoCProvider.RegisterSingleton<IMvxViewsContainer>(new MvxViewsContainer());

            InitializeFirstChance(IoCProvider);

            var presenter = CreateViewPresenter();
            IoCProvider.RegisterSingleton<IMvxViewPresenter>(presenter);
            IoCProvider.RegisterSingleton<IMvxViewDispatcher>(
                new MvxViewDispatcher(presenter, IoCProvider.Resolve<IMvxMainThreadAsyncDispatcher>()));
            IoCProvider.RegisterSingleton<IMvxNavigationService>(IoCProvider.IoCConstruct<MvxNavigationService>());

            IoCProvider.Resolve<IMvxViewsContainer>().AddAll(InitializeLookupDictionary(IoCProvider));

            var app = CreateApp(IoCProvider);
            IoCProvider.RegisterSingleton<IMvxApplication>(app);
            app.Initialize();

            InitializeLastChance(IoCProvider);
        }

        protected virtual IMvxIoCProvider CreateIocProvider()
        {
            return MvxIoCProvider.Initialize();
        }

        /// <summary>
        /// A provider added to the default factory; not used when CreateLogFactory gives a factory.
        /// </summary>
        protected virtual ILoggerProvider CreateLogProvider()
        {
            return null;
        }

        protected virtual ILoggerFactory CreateLogFactory()
        {
            return null;
        }

        protected abstract IMvxMainThreadAsyncDispatcher CreateMainThreadDispatcher();

        protected abstract IMvxViewPresenter CreateViewPresenter();

        protected abstract IMvxApplication CreateApp(IMvxIoCProvider iocProvider);

        protected virtual void InitializeFirstChance(IMvxIoCProvider iocProvider)
        {
        }

        protected virtual void InitializeLastChance(IMvxIoCProvider iocProvider)
        {
        }

        /// <summary>
        /// View-model type to view type. Platform setups list their pairs here.
        /// </summary>
        protected virtual IDictionary<Type, Type> InitializeLookupDictionary(IMvxIoCProvider iocProvider)
        {
            return new Dictionary<Type, Type>();
        }

        public virtual IEnumerable<Assembly> GetViewAssemblies()
        {
            return new[] { GetType().Assembly };
        }

        /// <summary>
        /// The app's setup class: a concrete MvxSetup named Setup in the loaded assemblies.
        /// </summary>
        public static Type FindSetupType()
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => !a.IsDynamic)
                .SelectMany(a =>
                {
                    try
                    {
                        return a.GetTypes();
                    }
                    catch (ReflectionTypeLoadException e)
                    {
                        return e.Types.Where(t => t != null).ToArray();
                    }
                })
                .FirstOrDefault(t => t.Name == "Setup" && !t.IsAbstract && typeof(MvxSetup).IsAssignableFrom(t));
        }

        private void InitializeLogging(IMvxIoCProvider iocProvider)
        {
            var provider = CreateLogProvider();
            var factory = CreateLogFactory();
            if (factory == null)
            {
                factory = new LoggerFactory();
                if (provider != null)
                {
                    factory.AddProvider(provider);
                }
            }

            if (provider != null)
            {
                iocProvider.RegisterSingleton(provider);
            }

            iocProvider.RegisterSingleton(factory);
            iocProvider.RegisterType(typeof(ILogger<>), typeof(Logger<>));
        }
    }

    /// <summary>
    /// A setup whose core app is TApplication.
    /// </summary>
    public abstract class MvxSetup<TApplication> : MvxSetup
        where TApplication : class, IMvxApplication, new()
    {
        protected override IMvxApplication CreateApp(IMvxIoCProvider iocProvider)
        {
            return iocProvider.IoCConstruct<TApplication>();
        }

        public override IEnumerable<Assembly> GetViewAssemblies()
        {
            return base.GetViewAssemblies().Concat(new[] { typeof(TApplication).Assembly }).Distinct();
        }
    }
}
