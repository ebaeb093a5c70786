/*
 * Runs each submitted job on the submitting thread, unless the queue is locked, in which case jobs
 * without priority wait and run in submission order on the thread that calls UnLock. Start must
 * come first: it stores the builder factory and opens the RDPI server, and Submit rejects jobs
 * until then. Each submission takes the next job id, registers it with the RDPI server, keeps its
 * receipt and handle, and runs the job through a JobExecutionVisitor with a fresh symbol table.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Rdpi;
using Intel.DAL.Services.TargetTopology;
using log4net;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Runs submitted jobs on their devices, in submission order, and keeps their receipts; while
    /// the queue is locked only priority jobs run.
    /// </summary>
    internal class JobEngine : IJobEngine
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(JobEngine));

        /// <summary>
        /// Guards the waiting queue, receipts, handle map, job counter and lock flag.
        /// </summary>
        readonly object _sync = new object();
        readonly Queue<Action> _waitingJobs = new Queue<Action>();
        readonly List<IExecutionReceipt> _receipts = new List<IExecutionReceipt>();
        readonly Dictionary<ushort, uint> _rdpiHandles = new Dictionary<ushort, uint>();
        IPluggableBuilderFactory _builderFactory;
        RdpiServer _rdpiServer;
        /// <summary>
        /// Pre-incremented, so the first job id is 1; ushort arithmetic wraps after 65535 unless
        /// compiled as checked, and a repeated id overwrites its handle entry.
        /// </summary>
        ushort _lastJobId;
        bool _locked;

        public void Start(IPluggableBuilderFactory pluggableBldrFactory)
        {
            if (pluggableBldrFactory == null)
            {
                throw new JobEngineErrorException("Job engine cannot start without a builder factory.");
            }
            _builderFactory = pluggableBldrFactory;
            _rdpiServer = new RdpiServer();
            _rdpiServer.Open();
        }

        public void Lock()
        {
            lock (_sync)
            {
                _locked = true;
            }
        }

        public void UnLock()
        {
            // Waiting jobs are copied and cleared under the lock but run outside it, so jobs
            // submitted meanwhile do not block on it; if Lock is called during the drain, the
            // copied jobs still run.
            Action[] waiting;
            lock (_sync)
            {
                _locked = false;
                waiting = _waitingJobs.ToArray();
                _waitingJobs.Clear();
            }
            foreach (Action run in waiting)
            {
                run();
            }
        }

        public IExecutionReceipt[] ExecutionReceipts
        {
            get
            {
                lock (_sync)
                {
                    // Returns a copy so callers can enumerate it while other jobs are submitted.
                    return _receipts.ToArray();
                }
            }
        }

        public uint GetRdpiServerHandleForSubmittedJob(ushort jobId)
        {
            lock (_sync)
            {
                uint handle;
                if (!_rdpiHandles.TryGetValue(jobId, out handle))
                {
                    throw new JobEngineErrorException(string.Format("No job with id {0} was submitted.", jobId));
                }
                return handle;
            }
        }

        public IExecutionReceipt Submit(IJob job, List<Node> defaultDevices, ExecutionOptions options, object[] mainProcedureParameterValues)
        {
            ExecutionReceipt receipt;
            Action run;
            lock (_sync)
            {
                if (_builderFactory == null)
                {
                    // Checked under the lock, so Start must have returned before the first Submit.
                    throw new JobEngineErrorException("Job engine is not started. Job submission ignored.");
                }
                receipt = new ExecutionReceipt(++_lastJobId);
                // The job is registered with the RDPI server at submission, so a queued job
                // already has its handle.
                _rdpiHandles[receipt.JobId] = _rdpiServer.AddJob(receipt.JobId);
                _receipts.Add(receipt);
                run = () => Run(job, defaultDevices, mainProcedureParameterValues, receipt);
                // A null options counts as no priority; a priority job runs at once even while the
                // queue is locked.
                if (_locked && (options == null || !options.PriorityExecute))
                {
                    _waitingJobs.Enqueue(run);
                    return receipt;
                }
            }
            // Runs outside the lock on the caller's thread, so Submit returns only after the job
            // finishes while other threads can still submit.
            run();
            return receipt;
        }

        void Run(IJob job, List<Node> defaultDevices, object[] mainProcedureParameterValues, ExecutionReceipt receipt)
        {
            // A job that is not a Job leaves jobImpl null, so Access throws and the exception is
            // recorded as the receipt's error.
            Job jobImpl = job as Job;
            try
            {
                SymbolTable symbolTable = new SymbolTable();
                symbolTable.Logger = _logger;
                jobImpl.Access(new JobExecutionVisitor(_builderFactory, defaultDevices, symbolTable, receipt.Results, mainProcedureParameterValues));
            }
            catch (Exception ex)
            {
                // Exceptions from the run never leave Run; they are logged and stored in the
                // receipt.
                _logger.ErrorFormat("Job {0} failed: {1}", receipt.JobId, ex);
                receipt.Error = ex;
            }
            finally
            {
                if (jobImpl != null)
                {
                    // Runs even after a failure, so a job cannot be changed once it has run.
                    jobImpl.SetReadOnlyPropertyOnAll(true);
                }
                // Set last, after Results and Error, so a reader that sees Completed also sees the
                // final outcome.
                receipt.Completed = true;
            }
        }
    }
}
