using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// The engine's record of one submitted job.
    /// </summary>
    internal class ExecutionReceipt : IExecutionReceipt
    {
        volatile bool _completed;

        public ExecutionReceipt(ushort jobId)
        {
            JobId = jobId;
            Results = new List<object>();
        }

        public ushort JobId { get; private set; }

        public bool Completed
        {
            get { return _completed; }
            set { _completed = value; }
        }

        public List<object> Results { get; private set; }

        public Exception Error { get; set; }

        public override string ToString()
        {
            return string.Format("Job {0}: Completed={1} Results={2} Error={3}", JobId, Completed, CollectionUtils.ListToString(Results), Error == null ? "none" : Error.Message);
        }
    }
}
