// Stand-in for a target device of the host's topology.
using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.TargetTopology
{
    /// <summary>
    /// A named target device that holds the services added to it.
    /// </summary>
    public class Node
    {
        readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();

        public Node(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public void AddService<T>(T service)
        {
            _services[typeof(T)] = service;
        }

        public T GetService<T>()
        {
            object service;
            return _services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }
    }
}
