/*
 * Describes one builder interface by grouping its public methods by name, so each set of overloads
 * becomes one BuilderOperationInfo in Operations, keyed by the method name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Intel.DAL.Services.Job.Impl;

namespace Intel.DAL.Builders.Private.LogicalBuilders.Impl
{
    /// <summary>
    /// A catalogued builder interface and its operations, grouped by method name.
    /// </summary>
    public class BuilderInfo : IBuilderInfo
    {
        public BuilderInfo(Type interfaceType)
        {
            InterfaceType = interfaceType;
            Operations = new Dictionary<string, IBuilderOperationInfo>();
            // Overloads are collected first so that each BuilderOperationInfo is built once, with
            // its complete list of methods.
            Dictionary<string, List<MethodInfo>> overloads = new Dictionary<string, List<MethodInfo>>();
            foreach (MethodInfo method in interfaceType.GetMethods())
            {
                if (!overloads.ContainsKey(method.Name))
                {
                    overloads[method.Name] = new List<MethodInfo>();
                }
                // Every method lands in a list, so each list handed to BuilderOperationInfo has at
                // least one entry.
                overloads[method.Name].Add(method);
            }
            foreach (KeyValuePair<string, List<MethodInfo>> entry in overloads)
            {
                Operations[entry.Key] = new BuilderOperationInfo(entry.Key, entry.Value);
            }
        }

        public string Name
        {
            // Same short name as the catalog key, e.g. "IGpio".
            get { return InterfaceType.Name; }
        }

        public Type InterfaceType { get; private set; }

        public Dictionary<string, IBuilderOperationInfo> Operations { get; private set; }
    }
}
