// Stand-in for MvvmCross (not served here): the IoC container interface the app calls.
// Only the members the code uses.
using System;

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        T Resolve<T>() where T : class;

        bool TryResolve<T>(out T resolved) where T : class;

        /// <summary>
        /// Resolves a type registered as a singleton (instance or lazy); throws for other kinds.
        /// </summary>
        T GetSingleton<T>() where T : class;

        /// <summary>
        /// Builds the type through its public constructor whose parameters all resolve.
        /// </summary>
        T IoCConstruct<T>() where T : class;

        object IoCConstruct(Type type);

        void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom;

        void RegisterType<TInterface>(Func<TInterface> constructor)
            where TInterface : class;

        /// <summary>
        /// Also takes open generic types, e.g. (typeof(ILogger&lt;&gt;), typeof(Logger&lt;&gt;)).
        /// </summary>
        void RegisterType(Type fromType, Type toType);

        void RegisterSingleton<TInterface>(TInterface theObject)
            where TInterface : class;

        /// <summary>
        /// Lazy singleton: the function runs on the first resolve only.
        /// </summary>
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor)
            where TInterface : class;
    }
}
