using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// What the engine reports of one submitted job.
    /// </summary>
    public interface IExecutionReceipt
    {
        ushort JobId { get; }
        bool Completed { get; }
        List<object> Results { get; }
        Exception Error { get; }
    }
}
