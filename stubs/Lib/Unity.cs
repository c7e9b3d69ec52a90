// Stand-in for Microsoft.Practices.Unity (only Unity 5, namespace Unity, is served): the [Dependency]
// attribute and a small container with RegisterType, RegisterInstance, Resolve and BuildUp.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Practices.Unity
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Parameter | AttributeTargets.Field)]
    public class DependencyAttribute : Attribute { }

    public class UnityContainer
    {
        private readonly Dictionary<Type, Type> _types = new Dictionary<Type, Type>();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public UnityContainer RegisterType<TFrom, TTo>() where TTo : TFrom
        {
            _types[typeof(TFrom)] = typeof(TTo);
            return this;
        }

        public UnityContainer RegisterInstance<T>(T instance)
        {
            _instances[typeof(T)] = instance;
            return this;
        }

        public T Resolve<T>() { return (T)Resolve(typeof(T)); }

        public object Resolve(Type type)
        {
            object instance;
            if (_instances.TryGetValue(type, out instance)) return instance;
            Type to;
            if (!_types.TryGetValue(type, out to)) to = type;
            // An unregistered interface or abstract type throws InvalidOperationException in this
            // stub, whereas Unity throws ResolutionFailedException.
            if (to.IsInterface || to.IsAbstract)
                throw new InvalidOperationException("No registration for " + type.FullName);
            // This stub takes the first constructor with the most parameters, whereas Unity throws
            // when several constructors share that count.
            var ctor = to.GetConstructors().OrderByDescending(c => c.GetParameters().Length).First();
            return BuildUp(ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray()));
        }

        public object BuildUp(object target)
        {
            foreach (var p in target.GetType().GetProperties())
                if (p.CanWrite && p.IsDefined(typeof(DependencyAttribute), true))
                    p.SetValue(target, Resolve(p.PropertyType), null);
            return target;
        }
    }
}
