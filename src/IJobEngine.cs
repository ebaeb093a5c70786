using Intel.DAL.Services.Job;

namespace Intel.DAL.Services.Job.Impl
{
    public interface IJobEngine : IJobSubmitter
    {
        /// <summary>
        /// Starts the job service...begins accepting job submissions.
        /// </summary>
        void Start(IPluggableBuilderFactory pluggableBldrFactory);


        /// <summary>
        /// Used in order to lock the queue so that it cannot be modified externally.
        /// </summary>
        void Lock();


        /// <summary>
        /// Used in order to unlock the queue so that it can be modified externally.
        /// </summary>
        void UnLock();


        /// <summary>
        /// Receipts for jobs that have been submitted, one per submission.
        /// </summary>
        IExecutionReceipt[] ExecutionReceipts
        {
            get;
        }


        /// <summary>
        /// Looks up the Rdpi server handle for a submitted job by the id it received at submission.
        /// </summary>
        uint GetRdpiServerHandleForSubmittedJob(ushort jobId);
    }
}
