/*
 * Lets a privileged caller hold the job queue with Lock, release it with UnLock, submit a job that
 * runs even while the queue is held, and read the RDPI handle assigned to a submitted job id.
 */
using System.Collections.Generic;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// Privileged control of the job queue.
    /// </summary>
    public interface IJobServicePriviledged
    {
        void Lock();
        void UnLock();
        IExecutionReceipt PriorityExecute(IJob job, List<Node> defaultDevices, ExecutionOptions options, params object[] mainProcedureParameterValues);
        uint GetRdpiServerHandleForSubmittedJob(ushort jobId);
    }
}
