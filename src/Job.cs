/*
 * Represents a job: a named unit of work whose body is an entry procedure, which can be locked
 * against edits, walked by a job visitor, and handed to a submitter for execution. Every
 * constructor funnels into the four-argument one. Every Execute overload funnels into the last,
 * which passes the job to the IJobSubmitter given at construction. The IJobService is used only to
 * create a default "Main" procedure on demand. Once ReadOnly is set, for instance through
 * SetReadOnlyPropertyOnAll, the Name and Main setters throw.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Services.TargetTopology;
using Intel.DAL.Services.Job;

namespace Intel.DAL.Services.Job.Impl
{
    public class Job : MarshalByRefObject, IJob, IDisposable, IVisitableJobElement
    {
        IJobService _jobService;
        IJobSubmitter _submissionTarget;
        Procedure _entryProcedure;
        string _name;
        string _tag;

        internal Job(IJobService jobService, IJobSubmitter submissionTarget)
            : this(jobService, submissionTarget, "", null)
        {
        }

        internal Job(IJobService jobService, IJobSubmitter submissionTarget, string jobName)
            : this(jobService, submissionTarget, jobName, null)
        {
        }

        internal Job(IJobService jobService, IJobSubmitter submissionTarget, IProcedure entryProcedure)
            : this(jobService, submissionTarget, "", entryProcedure)
        {
        }

        internal Job(IJobService jobService, IJobSubmitter submissionTarget, string jobName, IProcedure entryProcedure)
        {
            _jobService = jobService;
            _submissionTarget = submissionTarget;
            // Goes through the Name setter, which turns a null name into an empty string; ReadOnly
            // is still false here, so the setter cannot throw.
            Name = jobName;
            // Only the concrete Procedure type is kept, and any other IProcedure implementation
            // becomes null here. In that case Main creates a fresh "Main" procedure on first read.
            _entryProcedure = entryProcedure as Procedure;
        }

        public bool ReadOnly
        {
            get;
            set;
        }

        public void SetReadOnlyPropertyOnAll(bool value)
        {
            // Sets the flag on the job and on its entry procedure, if one exists, so both reject
            // further edits together.
            ReadOnly = value;
            if (_entryProcedure != null)
                _entryProcedure.ReadOnly = value;
        }

        //
        //  Added for debug convenience.
        //
        string GetDebugString()
        {
            string debugString = null;
            try
            {
                JobDebugPrinter jobDebugPrinter = new JobDebugPrinter();
                // Any exception from the printer is swallowed and an empty string is returned, so
                // ToString does not throw from here.
                debugString = jobDebugPrinter.GetDebugString(this);
            }
            catch
            {
                System.Threading.Thread.Sleep(0);
            }

            if (debugString == null)
                debugString = String.Empty;

            return debugString;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (true == ReadOnly)
                    throw new JobReadOnlyException("Job modification is not allowed. Job is currently marked as Read Only after execution.");
                if (null != value)
                    _name = value;
                else
                    _name = String.Empty;
            }
        }

        public IProcedure Main
        {
            get
            {
                // Created lazily through the job service the first time Main is read while no
                // entry procedure is set. The getter does not check ReadOnly, so this can also
                // happen on a read-only job.
                if (null == _entryProcedure)
                    _entryProcedure = _jobService.CreateProcedure("Main") as Procedure;
                return _entryProcedure;
            }
            set
            {
                if (true == ReadOnly)
                    throw new JobReadOnlyException("Job modification is not allowed. Job is currently marked as Read Only after execution.");
                _entryProcedure = value as Procedure;
            }
        }

        public string Tag
        {
            get
            {
                return _tag;
            }
            set
            {
                // Tag is not guarded by ReadOnly and can be changed at any time.
                _tag = value;
            }
        }

        public override string ToString()
        {
            return GetDebugString();

        }

        public IExecutionReceipt Execute(Node defaultDevice)
        {
            return Execute(defaultDevice, (ExecutionOptions)null, (object[])null);
        }

        public IExecutionReceipt Execute(Node defaultDevice, params object[] mainProcedureParameterValues)
        {
            // A single device is wrapped in a one-element list, so every overload reaches the same
            // list-based Execute.
            List<Node> defaultDevices = new List<Node>() { defaultDevice };
            return Execute(defaultDevices, (ExecutionOptions)null, mainProcedureParameterValues);
        }

        public IExecutionReceipt Execute(List<Node> defaultDevices)
        {
            return Execute(defaultDevices, (ExecutionOptions)null, (object[])null);
        }

        public IExecutionReceipt Execute(List<Node> defaultDevices, params object[] mainProcedureParameterValues)
        {
            return Execute(defaultDevices, (ExecutionOptions)null, mainProcedureParameterValues);
        }

        public IExecutionReceipt Execute(Node defaultDevice, ExecutionOptions options)
        {
            List<Node> defaultDevices = new List<Node>() { defaultDevice };
            return Execute(defaultDevices, options, (object[])null);
        }

        public IExecutionReceipt Execute(Node defaultDevice, ExecutionOptions options, params object[] mainProcedureParameterValues)
        {
            List<Node> defaultDevices = new List<Node>() { defaultDevice };
            return Execute(defaultDevices, options, mainProcedureParameterValues);
        }

        public IExecutionReceipt Execute(List<Node> defaultDevices, ExecutionOptions options)
        {
            return Execute(defaultDevices, options, (object[])null);
        }

        public IExecutionReceipt Execute(List<Node> defaultDevices, ExecutionOptions options, params object[] mainProcedureParameterValues)
        {
            // After Dispose the submitter reference is null, so executing a disposed job throws
            // here.
            if (null == _submissionTarget)
                throw new JobEngineErrorException("Null reference to IJobSubmitter target (JobService). Job not submitted for execution.");
            return _submissionTarget.Submit(this, defaultDevices, options, mainProcedureParameterValues);
        }

        public virtual void Access(IJobVisitor visitor)
        {
            visitor.Visit(this);
            // Uses the field directly rather than Main, so the entry procedure must already exist
            // before the job is visited. The visitor sees Visit, then the whole procedure, then
            // EndVisit, in that order.
            _entryProcedure.Access(visitor);
            visitor.EndVisit(this);
        }

        //
        //	IDisposable
        //
        bool disposed = false;
        // Public implementation of Dispose pattern callable by consumers.
        public void Dispose()
        {
            Dispose(true);
        }

        // Protected implementation of Dispose pattern.
        protected virtual void Dispose(bool disposing)
        {
            // Only the first call does anything. Dropping the references lets the service,
            // submitter and procedure be collected, and makes later Execute calls fail.
            if (!this.disposed)
            {
                if (disposing)
                {
                    _jobService = null;
                    _submissionTarget = null;
                    _entryProcedure = null;
                    _name = null;
                }
                disposed = true;
            }
        }

    }
}
