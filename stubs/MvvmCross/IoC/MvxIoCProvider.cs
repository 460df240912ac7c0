// Stand-in for MvvmCross (not served here): a small IoC container with constructor injection,
// singletons, lazy singletons, factories and open generic registrations.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Exceptions;

namespace MvvmCross.IoC
{
    /// <summary>
    /// This container covers only part of the MvvmCross container. It has no CanResolve, no
    /// callbacks when a type is registered, and no child containers, all of which the MvvmCross
    /// container offers.
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private abstract class Registration
        {
            public abstract bool IsSingleton { get; }

            public abstract object Get(MvxIoCProvider provider);
        }

        private sealed class TypeRegistration : Registration
        {
            public TypeRegistration(Type target) => Target = target;

            public Type Target { get; }

            public override bool IsSingleton => false;

            public override object Get(MvxIoCProvider provider) => provider.IoCConstruct(Target);
        }

        private sealed class FactoryRegistration : Registration
        {
            private readonly Func<object> _factory;

            public FactoryRegistration(Func<object> factory) => _factory = factory;

            public override bool IsSingleton => false;

            public override object Get(MvxIoCProvider provider) => _factory();
        }

        private sealed class SingletonRegistration : Registration
        {
            private Func<object> _factory;
            private object _instance;

            public SingletonRegistration(object instance) => _instance = instance;

            public SingletonRegistration(Func<object> factory) => _factory = factory;

            public override bool IsSingleton => true;

            public override object Get(MvxIoCProvider provider)
            {
                // The factory runs once, even when two threads resolve at the same time.
                lock (this)
                {
                    if (_factory != null)
                    {
                        _instance = _factory();
                        _factory = null;
                    }

                    return _instance;
                }
            }
        }

        private readonly object _lock = new object();
        private readonly Dictionary<Type, Registration> _registrations = new Dictionary<Type, Registration>();

        /// <summary>
        /// Creates a new container and makes it Mvx.IoCProvider.
        /// </summary>
        public static IMvxIoCProvider Initialize()
        {
            var provider = new MvxIoCProvider();
            Mvx.IoCProvider = provider;
            return provider;
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryResolve(type, out var resolved))
            {
                throw new MvxIoCResolveException($"Failed to resolve type {type.FullName}");
            }

            return resolved;
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var obj);
            resolved = (T)obj;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            var registration = FindRegistration(type);
            resolved = registration?.Get(this);
            return registration != null;
        }

        public T GetSingleton<T>() where T : class
        {
            var registration = FindRegistration(typeof(T));
            if (registration == null || !registration.IsSingleton)
            {
                throw new MvxIoCResolveException($"{typeof(T).FullName} is not registered as a singleton");
            }

            return (T)registration.Get(this);
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            // The constructor with the most parameters that can all be resolved wins.
            var constructors = type.GetConstructors(BindingFlags.Public | BindingFlags.Instance)
                .OrderByDescending(c => c.GetParameters().Length);

            foreach (var constructor in constructors)
            {
                var parameters = constructor.GetParameters();
                if (parameters.All(p => FindRegistration(p.ParameterType) != null))
                {
                    // There is no cycle check here. Two registrations whose constructors need each
                    // other recurse until the stack overflows. The MvvmCross container detects
                    // such circular references and throws.
                    var arguments = parameters.Select(p => Resolve(p.ParameterType)).ToArray();
                    try
                    {
                        return constructor.Invoke(arguments);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        throw new MvxIoCResolveException($"Failed to construct {type.FullName}", e.InnerException);
                    }
                }
            }

            var missing = constructors.SelectMany(c => c.GetParameters())
                .Where(p => FindRegistration(p.ParameterType) == null)
                .Select(p => p.ParameterType.Name)
                .Distinct();
            throw new MvxIoCResolveException(
                $"Failed to construct {type.FullName}: no public constructor whose parameters are all registered (missing: {string.Join(", ", missing)})");
        }

        public void RegisterType<TFrom, TTo>()
            where TFrom : class
            where TTo : class, TFrom
        {
            RegisterType(typeof(TFrom), typeof(TTo));
        }

        public void RegisterType<TInterface>(Func<TInterface> constructor)
            where TInterface : class
        {
            Register(typeof(TInterface), new FactoryRegistration(constructor));
        }

        public void RegisterType(Type fromType, Type toType)
        {
            Register(fromType, new TypeRegistration(toType));
        }

        public void RegisterSingleton<TInterface>(TInterface theObject)
            where TInterface : class
        {
            RegisterSingleton(typeof(TInterface), theObject);
        }

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor)
            where TInterface : class
        {
            Register(typeof(TInterface), new SingletonRegistration(theConstructor));
        }

        public void RegisterSingleton(Type interfaceType, object theObject)
        {
            Register(interfaceType, new SingletonRegistration(theObject));
        }

        private void Register(Type type, Registration registration)
        {
            lock (_lock)
            {
                // A later registration replaces an earlier one.
                _registrations[type] = registration;
            }
        }

        private Registration FindRegistration(Type type)
        {
            lock (_lock)
            {
                if (_registrations.TryGetValue(type, out var registration))
                {
                    return registration;
                }

                // Open generic registration: ILogger<Foo> is built from (ILogger<>, Logger<>).
                if (type.IsGenericType
                    && _registrations.TryGetValue(type.GetGenericTypeDefinition(), out var open)
                    && open is TypeRegistration openType)
                {
                    return new TypeRegistration(openType.Target.MakeGenericType(type.GetGenericArguments()));
                }

                return null;
            }
        }
    }
}
