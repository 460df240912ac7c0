// Stand-in for MvvmCross (not served here): the lazy-singleton registration helpers Setup.cs calls,
// and the property injector the linker file names.
using System;

namespace MvvmCross.IoC
{
    public static class MvxIoCContainerExtensions
    {
        public static void LazyConstructAndRegisterSingleton<TInterface>(this IMvxIoCProvider ioc, Func<TInterface> constructor)
            where TInterface : class
        {
            ioc.RegisterSingleton(constructor);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>(this IMvxIoCProvider ioc)
            where TInterface : class
            where TType : class, TInterface
        {
            ioc.RegisterSingleton<TInterface>(() => ioc.IoCConstruct<TType>());
        }
    }

    /// <summary>
    /// Named by the linker file only; this container injects through constructors.
    /// </summary>
    public class MvxPropertyInjector
    {
    }
}
