using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Builder Info Container Interface
    /// </summary>
    public interface IBuilderInfo
    {
        /// <summary>
        /// Name of the builder...i.e. typeof(IBuilderInfo).Name
        /// </summary>
        string Name
        {
            get;
        }


        /// <summary>
        /// Type of the builder interface class.
        /// </summary>
        Type InterfaceType
        {
            // Interface type the builder implements; the factory can create builders from this
            // type at runtime.
            get;
        }


        /// <summary>
        /// Various IBuilderOperationInfo containers...indexed by name.
        /// </summary>
        Dictionary<string, IBuilderOperationInfo> Operations
        {
            // Keyed by the pruned operation name, so all overloads of a method share one entry and
            // keep their separate signatures in ParameterDefinitions.
            get;
        }
    }
}
