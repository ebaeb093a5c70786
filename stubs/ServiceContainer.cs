// Stand-in for the host container: a small registry that creates each service on first request.
using System;
using System.Collections.Generic;

namespace Intel.Composite.Interface
{
    /// <summary>
    /// Service registry that creates a registered implementation on first request, passing itself
    /// to the implementation's constructor, and keeps the instance.
    /// </summary>
    public class ServiceContainer : IServiceRegistry
    {
        readonly Dictionary<Type, Type> _registrations = new Dictionary<Type, Type>();
        readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public void RegisterServiceType<TService, TImplementation>() where TImplementation : TService
        {
            lock (_registrations)
            {
                _registrations[typeof(TService)] = typeof(TImplementation);
            }
        }

        public T GetService<T>()
        {
            lock (_registrations)
            {
                object instance;
                if (!_instances.TryGetValue(typeof(T), out instance))
                {
                    Type implementation;
                    if (!_registrations.TryGetValue(typeof(T), out implementation))
                    {
                        return default(T);
                    }
                    instance = Activator.CreateInstance(implementation, (IServiceRegistry)this);
                    _instances[typeof(T)] = instance;
                }
                return (T)instance;
            }
        }
    }
}
