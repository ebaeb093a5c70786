/*
 * Holds the id, results, error and completion flag of one submitted job; JobEngine creates it at
 * submission, fills Results and Error while running the job and sets Completed last.
 */
using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// The engine's record of one submitted job.
    /// </summary>
    internal class ExecutionReceipt : IExecutionReceipt
    {
        /// <summary>
        /// volatile, so a thread that polls Completed sees the engine's final write without taking
        /// a lock.
        /// </summary>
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
    }
}
