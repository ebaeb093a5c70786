/*
 * Resolves builder interfaces through the catalog passed to Init, which must be called before any
 * lookup. Construction builders are DispatchProxy instances of ConstructionBuilderProxy, created
 * once per procedure and interface and then reused, so calls on them append statements to that
 * procedure. An execution builder is a new instance on each call, of the first concrete class in
 * the interface's own assembly that implements it, constructed with the device list.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Intel.DAL.Services.Job;
using Intel.DAL.Services.Job.Impl;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Builders.Private.LogicalBuilders.Impl
{
    /// <summary>
    /// Hands out the catalogued builders: construction builders that record each call into their
    /// procedure, kept per procedure and builder type, and new execution builders for devices.
    /// </summary>
    public class PluggableBuilderFactory : IPluggableBuilderFactory
    {
        /// <summary>
        /// Keyed by procedure reference and interface type; entries are not removed, so each
        /// procedure keeps its proxies as long as the factory lives.
        /// </summary>
        readonly Dictionary<Tuple<IProcedure, Type>, object> _constructionBuilders = new Dictionary<Tuple<IProcedure, Type>, object>();
        IBuilderCatalog _builderCatalog;

        public void Init(IBuilderCatalog bldrCatalog)
        {
            _builderCatalog = bldrCatalog;
        }

        public TBuilder GetConstructionBuilder<TBuilder>(IProcedure procedure)
        {
            return (TBuilder)GetConstructionBuilder(typeof(TBuilder), procedure);
        }

        public object GetConstructionBuilder(Type builderType, IProcedure procedure)
        {
            // Lookup is by short name, so the catalog's interface is used even when builderType is
            // a different type with the same name.
            IBuilderInfo info = GetBuilderInfo(builderType.Name);
            Tuple<IProcedure, Type> key = Tuple.Create(procedure, info.InterfaceType);
            // The lock makes the check and the creation one step, so two threads asking for the
            // same pair get the same proxy.
            lock (_constructionBuilders)
            {
                object builder;
                if (!_constructionBuilders.TryGetValue(key, out builder))
                {
                    builder = DispatchProxy.Create(info.InterfaceType, typeof(ConstructionBuilderProxy));
                    ((ConstructionBuilderProxy)builder).Init(procedure, (eSupportedBuilders)Enum.Parse(typeof(eSupportedBuilders), info.Name.Substring(1)));
                    _constructionBuilders[key] = builder;
                }
                return builder;
            }
        }

        public object GetExecutionBuilder(string builderBaseName, List<Node> defaultDevices)
        {
            Type interfaceType = GetBuilderInfo("I" + builderBaseName).InterfaceType;
            // Only the interface's own assembly is searched, and when several classes implement
            // the interface the first in GetTypes order is taken.
            Type implementation = Array.Find(interfaceType.Assembly.GetTypes(), t => t.IsClass && !t.IsAbstract && interfaceType.IsAssignableFrom(t));
            if (implementation == null)
            {
                throw new JobServiceException(string.Format("No execution builder implements {0}.", interfaceType.Name));
            }
            // The class needs a public constructor taking List<Node>, otherwise Activator throws
            // MissingMethodException.
            return Activator.CreateInstance(implementation, defaultDevices);
        }

        IBuilderInfo GetBuilderInfo(string name)
        {
            IBuilderInfo info;
            if (!_builderCatalog.BuilderInfo.TryGetValue(name, out info))
            {
                throw new JobServiceException(string.Format("Builder {0} is not in the builder catalog.", name));
            }
            return info;
        }
    }
}
