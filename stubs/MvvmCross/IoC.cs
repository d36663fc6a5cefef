// Stand-in for MvvmCross (core): the Mvx entry point and the IoC container with constructor
// injection and the CreatableTypes() registration helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using MvvmCross.Exceptions;
using MvvmCross.IoC;
using MvvmCross.Logging;
using MvvmCross.Navigation;
using MvvmCross.Plugin.File;
using MvvmCross.Plugin.Location;
using MvvmCross.Plugin.Messenger;
using MvvmCross.ViewModels;

namespace MvvmCross
{
    /// <summary>The static entry point: the one container of the running app.</summary>
    public static class Mvx
    {
        private static readonly object Gate = new object();
        private static IMvxIoCProvider _ioCProvider;

        /// <summary>The current container; created (with the core services) on first use.</summary>
        public static IMvxIoCProvider IoCProvider
        {
            // The container is built with the core services on first read, so this stub never
            // returns null; in MvvmCross this property stays null until setup has created the
            // provider.
            get
            {
                lock (Gate)
                {
                    return _ioCProvider ?? (_ioCProvider = CreateIoCProvider());
                }
            }
        }

        /// <summary>Replaces the container by a fresh one holding only the core services.</summary>
        public static IMvxIoCProvider InitializeIoC()
        {
            var provider = CreateIoCProvider();
            lock (Gate)
            {
                _ioCProvider = provider;
            }
            return provider;
        }

        private static IMvxIoCProvider CreateIoCProvider()
        {
            var ioc = new MvxIoCProvider();
            ioc.RegisterSingleton<IMvxIoCProvider>(ioc);
            ioc.LazyConstructAndRegisterSingleton<IMvxLog, MvxTextWriterLog>();
            ioc.LazyConstructAndRegisterSingleton<IMvxMessenger, MvxMessengerHub>();
            ioc.LazyConstructAndRegisterSingleton<IMvxViewModelLoader, MvxViewModelLoader>();
            ioc.LazyConstructAndRegisterSingleton<IMvxNavigationService, MvxNavigationService>();
            // The file store and the location watcher are registered here with the core services;
            // in MvvmCross they come from their plugins, which register them themselves.
            ioc.RegisterSingleton<IMvxFileStore>(() => new MvxIoFileStore(System.IO.Directory.GetCurrentDirectory()));
            ioc.LazyConstructAndRegisterSingleton<IMvxLocationWatcher, MvxLocationWatcher>();
            return ioc;
        }
    }
}

namespace MvvmCross.IoC
{
    public interface IMvxIoCProvider
    {
        bool CanResolve<T>() where T : class;
        bool CanResolve(Type type);
        T Resolve<T>() where T : class;
        object Resolve(Type type);
        bool TryResolve<T>(out T resolved) where T : class;
        bool TryResolve(Type type, out object resolved);
        T IoCConstruct<T>() where T : class;
        object IoCConstruct(Type type);
        void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom;
        void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class;
        void RegisterType(Type tFrom, Type tTo);
        void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class;
        void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class;
        void RegisterSingleton(Type tInterface, object theObject);
        void RegisterSingleton(Type tInterface, Func<object> theConstructor);
        void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface;
    }

    /// <summary>
    /// The container. A registration is a singleton instance, a lazily built singleton, or a
    /// type/factory built anew on every resolve. Construction picks the public constructor with
    /// the most parameters that the container can all supply (optional ones may stay default).
    /// </summary>
    public class MvxIoCProvider : IMvxIoCProvider
    {
        private readonly object _gate = new object();
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        [ThreadStatic] private static HashSet<Type> _constructing;

        public bool CanResolve<T>() where T : class => CanResolve(typeof(T));

        public bool CanResolve(Type type)
        {
            lock (_gate) return _resolvers.ContainsKey(type);
        }

        public T Resolve<T>() where T : class => (T)Resolve(typeof(T));

        public object Resolve(Type type)
        {
            if (!TryGetResolver(type, out var resolver))
                throw new MvxIoCResolveException("Failed to resolve type {0}", type.FullName);
            return resolver();
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            var found = TryResolve(typeof(T), out var value);
            resolved = (T)value;
            return found;
        }

        public bool TryResolve(Type type, out object resolved)
        {
            resolved = null;
            if (!TryGetResolver(type, out var resolver)) return false;
            resolved = resolver();
            return true;
        }

        public T IoCConstruct<T>() where T : class => (T)IoCConstruct(typeof(T));

        public object IoCConstruct(Type type)
        {
            if (type.IsAbstract || type.IsInterface)
                throw new MvxIoCResolveException("Cannot construct the abstract type {0}", type.FullName);
            var constructing = _constructing ?? (_constructing = new HashSet<Type>());
            if (!constructing.Add(type))
                throw new MvxIoCResolveException("Circular dependency while constructing {0}", type.FullName);
            try
            {
                foreach (var ctor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public)
                             .OrderByDescending(c => c.GetParameters().Length))
                {
                    var parameters = ctor.GetParameters();
                    if (!parameters.All(p => CanResolve(p.ParameterType) || p.IsOptional)) continue;
                    var args = parameters
                        .Select(p => CanResolve(p.ParameterType) ? Resolve(p.ParameterType) : p.DefaultValue)
                        .ToArray();
                    try
                    {
                        return ctor.Invoke(args);
                    }
                    catch (TargetInvocationException e) when (e.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                    }
                }
                throw new MvxIoCResolveException(
                    "Failed to construct {0}: no public constructor whose parameters can all be resolved", type.FullName);
            }
            finally
            {
                constructing.Remove(type);
            }
        }

        public void RegisterType<TFrom, TTo>() where TFrom : class where TTo : class, TFrom
            => RegisterType(typeof(TFrom), typeof(TTo));

        public void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
            => Set(typeof(TInterface), () => constructor());

        public void RegisterType(Type tFrom, Type tTo) => Set(tFrom, () => IoCConstruct(tTo));

        public void RegisterSingleton<TInterface>(TInterface theObject) where TInterface : class
            => RegisterSingleton(typeof(TInterface), (object)theObject);

        public void RegisterSingleton<TInterface>(Func<TInterface> theConstructor) where TInterface : class
            => RegisterSingleton(typeof(TInterface), () => (object)theConstructor());

        public void RegisterSingleton(Type tInterface, object theObject) => Set(tInterface, () => theObject);

        public void RegisterSingleton(Type tInterface, Func<object> theConstructor)
        {
            var lazy = new Lazy<object>(theConstructor, LazyThreadSafetyMode.ExecutionAndPublication);
            Set(tInterface, () => lazy.Value);
        }

        public void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
            => RegisterSingleton(typeof(TInterface), () => IoCConstruct(typeof(TType)));

        private void Set(Type type, Func<object> resolver)
        {
            lock (_gate) _resolvers[type] = resolver;
        }

        private bool TryGetResolver(Type type, out Func<object> resolver)
        {
            lock (_gate) return _resolvers.TryGetValue(type, out resolver);
        }
    }

    /// <summary>A concrete type and the interfaces it is to be registered under.</summary>
    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }
        public Type ImplementationType { get; }
    }

    /// <summary>The CreatableTypes().EndingWith(..).AsInterfaces().RegisterAsLazySingleton() chain.</summary>
    public static class MvxTypeExtensions
    {
        /// <summary>Non-abstract classes of the assembly with a public instance constructor.</summary>
        public static IEnumerable<Type> CreatableTypes(this Assembly assembly)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = e.Types.Where(t => t != null).ToArray();
            }
            return types.Where(t => t.IsClass && !t.IsAbstract && !t.ContainsGenericParameters)
                        .Where(t => t.GetConstructors(BindingFlags.Instance | BindingFlags.Public).Any());
        }

        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string endingWith)
            => types.Where(t => t.Name.EndsWith(endingWith, StringComparison.Ordinal));

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
            => types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));

        /// <summary>
        /// One instance per implementation type, built on the first resolve of any of its
        /// interfaces and shared by all of them.
        /// </summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            var ioc = Mvx.IoCProvider;
            foreach (var pair in pairs)
            {
                if (pair.ServiceTypes.Count == 0) continue;
                var implementationType = pair.ImplementationType;
                var instance = new Lazy<object>(() => ioc.IoCConstruct(implementationType),
                                                LazyThreadSafetyMode.ExecutionAndPublication);
                foreach (var serviceType in pair.ServiceTypes)
                    ioc.RegisterSingleton(serviceType, () => instance.Value);
            }
        }
    }
}

namespace MvvmCross.Exceptions
{
    public class MvxException : Exception
    {
        public MvxException() { }
        public MvxException(string message) : base(message) { }
        public MvxException(string messageFormat, params object[] args) : base(string.Format(messageFormat, args)) { }
        public MvxException(Exception innerException, string messageFormat, params object[] args)
            : base(string.Format(messageFormat, args), innerException) { }
    }

    public class MvxIoCResolveException : MvxException
    {
        public MvxIoCResolveException(string messageFormat, params object[] args) : base(messageFormat, args) { }
    }
}
