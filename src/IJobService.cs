/*
 * Contract for the job service: creating jobs and procedures with optional names, entry procedures
 * and formal parameters; compiling procedure definitions from two tree forms, optionally for a
 * node; looking up a node's global and library procedures in throwing and Try forms; and handing
 * out builders that record calls into a procedure.
 */
using System;
using Intel.DAL.Common.DataTree;
using Intel.DAL.Common.IState;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// The job service: creates jobs and procedures, compiles procedure definitions, looks up a
    /// device's procedure libraries and hands out construction builders.
    /// </summary>
    public interface IJobService
    {
        IJob CreateJob();
        IJob CreateJob(string jobName);
        IJob CreateJob(IProcedure entryProcedure);
        IJob CreateJob(string jobName, IProcedure entryProcedure);

        IProcedure CreateProcedure();
        IProcedure CreateProcedure(string procedureName);
        IProcedure CreateProcedure(params IParameter[] formalParameterList);
        IProcedure CreateProcedure(string procedureName, params IParameter[] formalParameterList);

        /// <summary>
        /// Each tree form has an overload with and without a node.
        /// </summary>
        IProcedure CompileProcedureDefinition(IStateNav procedureRoot);
        IProcedure CompileProcedureDefinition(IStateNav procedureRoot, Node node);
        IProcedure CompileProcedureDef(TreeNav procedureRoot);
        IProcedure CompileProcedureDef(TreeNav procedureRoot, Node node);

        /// <summary>
        /// Global procedures are those a node keeps outside any named library.
        /// </summary>
        IProcedure GetGlobalProcedure(Node node, string name);
        bool TryGetGlobalProcedure(Node node, string name, ref IProcedure procedure);
        string[] GetGlobalProcedureNames(Node node);
        IProcedure GetLibraryProcedure(Node node, string name, string libraryName);
        bool TryGetLibraryProcedure(Node node, string name, string libraryName, ref IProcedure procedure);
        string[] GetLibraryProcedureNames(Node node, string libraryName);
        string[] GetLibraryNames(Node node);

        /// <summary>
        /// Calls on the returned builder are recorded as statements of the given procedure instead
        /// of being run.
        /// </summary>
        TBuilder GetBuilder<TBuilder>(IProcedure procedure);
        object GetBuilder(Type builderType, IProcedure procedure);

        IExecutionReceipt[] ExecutionReceipts { get; }
    }
}
