using Intel.DAL.Services.Job;
using Intel.DAL.Services.TargetTopology;
using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Provides a means of creating IPluggableBuilder objects dynamically at runtime.
    /// </summary>
    /// <remarks>
    /// The construction and execution of jobs are performed in two separate phases.
    /// The IProcedure object contains the reduced job ready for execution, and the
    /// process of building the job creates an in memory representation containing 
    /// instances of the IPluggableBuilder interface in preparation for execution.
    /// The construction process is used in including some hardware introspection
    /// while an object model is being built to facilitate the job to be built
    /// and perform various safety checks.  At certain points a builder will be
    /// needed to perform introspection, and the construction assembly will use
    /// the IPluggableBuilderFactory to obtain a reference to the construction builder.
    /// 
    /// The execution and construction builder interfaces are separated in order
    /// to allow two seperate implementations of each using concrete implementations
    /// of the same abstract interface...i.e. IBuilder.  The mechanism of dynamic creation
    /// of an IBuilder object instance is the same for either type of builder,
    /// although either the Target types used in construction or the 
    /// DefaultTargets employed by the execution builders can be different.
    /// 
    /// When builders are employed during the construction process they are ultimately
    /// managed ( created / initialized / destroyed ) by the IPluggableBuilderFactory
    /// in order to allow the reuse of builder objects during the construction process
    /// and to perform cross reference symbol resolution.
    /// </remarks>
    public interface IPluggableBuilderFactory
    {
        /// <summary>
        /// Initializes the builder factory.
        /// </summary>
        void Init( IBuilderCatalog bldrCatalog );


        /// <summary>
        /// Obtains a cross reference resolved builder for use during construction.
        /// </summary>
        TBuilder GetConstructionBuilder<TBuilder>(IProcedure procedure);
        /// <summary>
        /// Non-generic form for when the builder type is only known at runtime, such as from
        /// IBuilderInfo.InterfaceType; the generic overload covers types known at compile time.
        /// Both return construction builders that the factory keeps and reuses while the procedure
        /// is being built, so callers must not destroy them. Execution builders come from
        /// GetExecutionBuilder, are newly created per call, and get the given default devices as
        /// their targets.
        /// </summary>
        object GetConstructionBuilder(System.Type builderType, IProcedure procedure);


        /// <summary>
        /// Obtains a "clean" ( as in "newly" constructed ) builder suitable for use during job execution.
        /// </summary>
        object GetExecutionBuilder(string builderBaseName, List<Node> defaultDevices);
    }
}
