using System.Collections.Generic;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// Takes jobs for execution on the given devices.
    /// </summary>
    public interface IJobSubmitter
    {
        IExecutionReceipt Submit(IJob job, List<Node> defaultDevices, ExecutionOptions options, object[] mainProcedureParameterValues);
    }
}
