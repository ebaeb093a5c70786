/*
 * Contract for a runnable job whose Main procedure holds its statements. The Execute overloads
 * differ only in taking one device or a list, optional ExecutionOptions and optional values for
 * Main's formal parameters, and each returns the receipt of that submission.
 */
using System.Collections.Generic;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// A job: a Main procedure that is executed on one or more devices.
    /// </summary>
    public interface IJob
    {
        string Name { get; set; }
        string Tag { get; set; }
        IProcedure Main { get; set; }
        /// <summary>
        /// JobEngine marks a job read-only once it has run, whether or not it failed.
        /// </summary>
        bool ReadOnly { get; }

        IExecutionReceipt Execute(Node defaultDevice);
        IExecutionReceipt Execute(Node defaultDevice, params object[] mainProcedureParameterValues);
        IExecutionReceipt Execute(List<Node> defaultDevices);
        IExecutionReceipt Execute(List<Node> defaultDevices, params object[] mainProcedureParameterValues);
        IExecutionReceipt Execute(Node defaultDevice, ExecutionOptions options);
        IExecutionReceipt Execute(Node defaultDevice, ExecutionOptions options, params object[] mainProcedureParameterValues);
        IExecutionReceipt Execute(List<Node> defaultDevices, ExecutionOptions options);
        IExecutionReceipt Execute(List<Node> defaultDevices, ExecutionOptions options, params object[] mainProcedureParameterValues);
    }
}
