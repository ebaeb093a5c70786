/*
 * Central job service: it loads the builder catalog, procedure compiler and construction builder
 * factory from their assemblies by reflection and starts the job engine with that factory. It then
 * acts as the factory for jobs and procedures and as the submitter through which jobs reach the
 * engine. A load failure is logged and leaves that member null, so methods needing it throw a
 * JobServiceException when called rather than at construction. A failed engine start is remembered
 * in a flag that blocks submission, locking and unlocking. Procedure library queries are answered
 * by the IProcedureLibraries service obtained from the given node.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

using log4net;
using log4net.Config;

using Intel.DAL.Services.Logging;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.Composite.Interface;
using Intel.DAL.Common.DataTree;
using Intel.DAL.Common.IState;
using Intel.DAL.ServiceUtils.Private;
using Intel.DAL.Services.TargetTopology;

namespace Intel.DAL.Services.Job.Impl
{
    public class JobService : MarshalByRefObject, IJobService, IJobSubmitter, IJobServicePriviledged
    {
        private static readonly ILog _logger = LogManager.GetLogger(typeof(JobService));

        /// <summary>
        /// The registry and engine are readonly and fixed by the constructors; the loaded
        /// components below are assigned only in Init.
        /// </summary>
        readonly IServiceRegistry _serviceRegistry;
        readonly IJobEngine _jobEngine;
        IPluggableBuilderFactory _builderFactory;
        IProcedureCompiler _procedureCompiler;
        IBuilderCatalog _builderCatalog;
        /// <summary>
        /// Set by Init when the engine fails to start; Submit, Lock and UnLock refuse to work while
        /// it is true.
        /// </summary>
        bool _jobEngineErrorDetected;

        /// <summary>
        /// Stays null when the service is built through the internal constructor, which has no
        /// service registry.
        /// </summary>
        IServiceLogging _loggingService = null;

        internal JobService()
        {
            _logger.Info("Service created with internal constructor");
            // Ensured before Init, so the repository exists by the time the engine and builders
            // are created.
            EnsurePublicLoggingRepository();

            // Without a registry, the engine factory is given null; the public constructor passes
            // its registry instead.
            _jobEngine = JobEngineFactory.Instance(null);
            Init();
        }

        public JobService(IServiceRegistry container)
        {
            _logger.Info("Service Created by Masterframe");
            EnsurePublicLoggingRepository();
            _serviceRegistry = container;
            _loggingService = _serviceRegistry.GetService<IServiceLogging>();
            _jobEngine = JobEngineFactory.Instance(_serviceRegistry);
            Init();
        }

        static void EnsurePublicLoggingRepository()
        {
            try
            {
                // GetRepository throws a log4net LogException when no repository of that name
                // exists, which is the cue to create it. A failure while creating is ignored, so
                // construction continues.
                LogManager.GetRepository("PublicLogging");
            }
            catch(log4net.Core.LogException)
            {
                try
                {
                    LogManager.CreateRepository("PublicLogging");
                }
                catch
                {
                    System.Threading.Thread.Sleep(0);
                }
            }
        }

        void Init()
        {
            // Order matters here. The catalog is created and initialised with the launch folder
            // first, because the compiler and the builder factory are both initialised from it,
            // and the engine is started with the factory last.
            _builderCatalog = CreateBuilderCatalogInstance();
            _builderCatalog.Init(GetBuilderAssemblyDeploymentPath());

            _procedureCompiler = CreateProcedureCompilerInstance();
            // The compiler and factory may be null after a failed load. They are then skipped
            // here, and the methods that need them throw when called.
            if (_procedureCompiler != null)
            {
                _procedureCompiler.Init(_builderCatalog);
            }
            
            _builderFactory = CreateConstructionBuilderFactoryInstance();
            if (_builderFactory != null)
            {
                _builderFactory.Init(_builderCatalog);
            }

            //
            // Initialize the Job Engine
            //

            try
            {
                // Start receives the factory even if it is null. Any exception is logged instead
                // of propagated, so the service still constructs and only the flag records the
                // failure.
                _jobEngine.Start(_builderFactory);
                _jobEngineErrorDetected = false;
            }
            catch (Exception ex)
            {
                _logger.ErrorFormat("Unable to start JE, exception is {0}", ex);
                _jobEngineErrorDetected = true;
            }
        }

        /// <summary>
        /// Loads the assembly by name and creates the type by its full name through its
        /// parameterless constructor. A missing assembly, an unknown type (GetType returns null,
        /// which CreateInstance rejects) or a throwing constructor is logged and yields null.
        /// </summary>
        IPluggableBuilderFactory CreateConstructionBuilderFactoryInstance()
        {
            IPluggableBuilderFactory factoryInstance = null;
            try
            {
                Assembly asm = Assembly.Load("Intel.DAL.Builders.Private.LogicalBuilders.Impl");
                factoryInstance = (IPluggableBuilderFactory)Activator.CreateInstance(asm.GetType("Intel.DAL.Builders.Private.LogicalBuilders.Impl.PluggableBuilderFactory"));
            }
            catch (Exception ex)
            {
                JobEngineErrorException xJE = new JobEngineErrorException(String.Format("Unable to load ExecutionBuilderFactory Assembly.  Possibly assembly not found or version problem or constructor threw an Exception: {0}", ex));
                _logger.Error(xJE);
            }

            return factoryInstance;
        }

        IProcedureCompiler CreateProcedureCompilerInstance()
        {
            IProcedureCompiler compilerInstance = null;
            try
            {
                Assembly asm = Assembly.Load("Intel.DAL.Services.Job.Impl.JobEngine");
                // Same reflection pattern as the builder factory: any failure is logged and null
                // is returned.
                compilerInstance = (IProcedureCompiler)Activator.CreateInstance(asm.GetType("Intel.DAL.Services.Job.Impl.ProcedureCompiler"));
            }
            catch (Exception ex)
            {
                JobEngineErrorException xJE = new JobEngineErrorException(String.Format("Unable to load JobEngine Assembly.  Possibly assembly not found or version problem or constructor threw an Exception: {0}", ex));
                _logger.Error(xJE);
            }
            return compilerInstance;
        }

        IBuilderCatalog CreateBuilderCatalogInstance()
        {
            IBuilderCatalog catalogInstance = null;
            try
            {
                Assembly asm = Assembly.Load("Intel.DAL.Builders.Private.LogicalBuilders.Impl");
                // Comes from the same assembly as the builder factory; any failure is logged and
                // null is returned.
                catalogInstance = (IBuilderCatalog)Activator.CreateInstance(asm.GetType("Intel.DAL.Builders.Private.LogicalBuilders.Impl.BuilderCatalog"));
            }
            catch (Exception ex)
            {
                JobEngineErrorException xJE = new JobEngineErrorException(String.Format("Unable to load ExecutionBuilderFactory Assembly.  Possibly assembly not found or version problem or constructor threw an Exception: {0}", ex));
                _logger.Error(xJE);
            }

            return catalogInstance;

        }

        public IJob CreateJob()
        {
            // The service passes itself twice: as the IJobService the job uses to create its
            // default Main procedure, and as the IJobSubmitter that Execute calls.
            return new Job(this, this);
        }

        public IJob CreateJob(string jobName)
        {
            return new Job(this, this, jobName);
        }

        public IJob CreateJob(IProcedure entryProcedure)
        {
            return new Job(this, this, entryProcedure);
        }

        public IJob CreateJob(string jobName, IProcedure entryProcedure)
        {
            return new Job(this, this, jobName, entryProcedure);
        }

        public IProcedure CreateProcedure()
        {
            // Defaults to the name "Procedure" and an empty, not null, parameter array.
            return new Procedure("Procedure", new IParameter[0]);
        }

        public IProcedure CreateProcedure(string procedureName)
        {
            return new Procedure(procedureName, new IParameter[0]);
        }

        public IProcedure CreateProcedure(params IParameter[] formalParameterList)
        {
            return new Procedure("Procedure", formalParameterList);
        }

        public IProcedure CreateProcedure(string procedureName, params IParameter[] formalParameterList)
        {
            return new Procedure(procedureName, formalParameterList);
        }

        public IProcedure CompileProcedureDefinition(IStateNav procedureRoot)
        {
            IProcedure compiledProcedure = null;
            // Needs the compiler loaded during Init; when it failed to load, the error is logged
            // and then thrown to the caller.
            if (_procedureCompiler != null)
            {
                compiledProcedure = _procedureCompiler.CompileProcedure(procedureRoot);
            }
            else
            {
                Exception xJIR = new JobServiceException("Unable to compile the requested procedure definition since the factory is unavailable. Error obtaining ProcedureCompiler.");
                _logger.Error(xJIR);
                throw xJIR;
            }
            return compiledProcedure;
        }

        public IProcedure CompileProcedureDef(TreeNav procedureRoot)
        {
            IProcedure compiledProcedure = null;
            if (_procedureCompiler != null)
            {
                // Same as CompileProcedureDefinition but for a TreeNav root; a missing compiler is
                // logged and thrown.
                compiledProcedure = _procedureCompiler.CompileProcedure(procedureRoot);
            }
            else
            {
                Exception xJIR = new JobServiceException("Unable to compile the requested procedure definition since the factory is unavailable. Error obtaining ProcedureCompiler.");
                _logger.Error(xJIR);
                throw xJIR;
            }
            return compiledProcedure;
        }

        public IProcedure CompileProcedureDefinition(IStateNav procedureRoot, Node node)
        {
            // The node argument is ignored, and compilation is the same as the single-argument
            // overload.
            return this.CompileProcedureDefinition(procedureRoot);
        }

        public IProcedure CompileProcedureDef(TreeNav procedureRoot, Node node)
        {
            return this.CompileProcedureDef(procedureRoot);
        }

        //Retrieve by Name
        public IProcedure GetGlobalProcedure(Node node, string name)
        {
            IProcedure procedure = null;
            // The libraries come from the node, not from this service. The Get methods throw when
            // the node offers none, while the Try methods return false.
            IProcedureLibraries libraries = node.GetService<IProcedureLibraries>();
            if (libraries != null)
            {
                procedure = libraries.GetProcedure(name);
            }
            else
            {
                Exception xJIR = new JobServiceException("Unable to obtain the requested global procedure definition since the factory is unavailable. Error obtaining GlobalProcedures.");
                _logger.Error(xJIR);
                throw xJIR;
            }
            return procedure;
        }

        //Retrieve by Name
        public bool TryGetGlobalProcedure(Node node, string name, ref IProcedure procedure)
        {
            bool result = false;
            IProcedureLibraries libraries = node.GetService<IProcedureLibraries>();
            if (libraries != null)
            {
                // procedure is passed by reference and is left as given when the node has no
                // libraries service.
                result = libraries.TryGetProcedure(name, ref procedure);
            }
            return result;
        }


        //Retrieve all procedure names
        public string[] GetGlobalProcedureNames(Node node)
        {
            IProcedureLibraries libraries = node.GetService<IProcedureLibraries>();
            if (libraries != null)
            {
                return libraries.GetProcedureNames();
            }
            else
            {
                Exception xJIR = new JobServiceException("Unable to obtain the requested global procedure names since the factory is unavailable. Error obtaining GlobalProcedures.");
                _logger.Error(xJIR);
                throw xJIR;
            }
        }

        //Retrieve by Name
        public IProcedure GetLibraryProcedure(Node node, string name, string libraryName)
        {
            IProcedure procedure = null;
            IProcedureLibraries libraries = node.GetService<IProcedureLibraries>();
            if (libraries != null)
            {
                // Looks the procedure up in the named library, whereas GetGlobalProcedure searches
                // without a library name.
                procedure = libraries.GetProcedure(name, libraryName);
            }
            else
            {
                Exception xJIR = new JobServiceException("Unable to obtain the requested procedure definition since the factory is unavailable. Error obtaining Procedures.");
                _logger.Error(xJIR);
                throw xJIR;
            }
            return procedure;
        }

        //Retrieve by Name
        public bool TryGetLibraryProcedure(Node node, string name, string libraryName, ref IProcedure procedure)
        {
            bool result = false;
            IProcedureLibraries libraries = node.GetService<IProcedureLibraries>();
            if (libraries != null)
            {
                result = libraries.TryGetProcedure(name, libraryName, ref procedure);
            }
            return result;
        }


        //Retrieve all procedure names
        public string[] GetLibraryProcedureNames(Node node, string libraryName)
        {
            IProcedureLibraries libraries = node.GetService<IProcedureLibraries>();
            if (libraries != null)
            {
                return libraries.GetProcedureNames(libraryName);
            }
            else
            {
                Exception xJIR = new JobServiceException("Unable to obtain the requested procedure names since the factory is unavailable. Error obtaining Procedures.");
                _logger.Error(xJIR);
                throw xJIR;
            }
        }
        //Retrieve all library names
        public string[] GetLibraryNames(Node node)
        {
            IProcedureLibraries libraries = node.GetService<IProcedureLibraries>();
            // Same lookup as the other library methods with the null test reversed; a node without
            // libraries makes it throw.
            if (libraries == null)
            {
                Exception xJIR = new JobServiceException("Unable to obtain the requested library names since the service is unavailable. Error obtaining Procedure Libraries.");
                _logger.Error(xJIR);
                throw xJIR;
            }
            else
            {
                return libraries.GetLibraryNames();
            }
        }

        public TBuilder GetBuilder<TBuilder>(IProcedure procedure)
        {
            // A builder that is not of type TBuilder makes this cast throw InvalidCastException.
            return (TBuilder)GetBuilder(typeof(TBuilder), procedure);
        }

        public object GetBuilder(Type builderType, IProcedure procedure)
        {
            object builder = null;
            if (_builderFactory != null)
            {
                builder = _builderFactory.GetConstructionBuilder(builderType, procedure);
            }
            else
            {
                // Thrown when the builder factory failed to load during Init; the error is logged
                // first.
                Exception xJIR = new JobServiceException("Unable to obtain the requested builder instance since the factory is unavailable. Error obtaining ConstructionBuilderFactory.");
                _logger.Error(xJIR);
                throw xJIR;
            }
            return builder;
        }

        string GetBuilderAssemblyDeploymentPath()
        {
            // Obtain the launch directory (directory where entrypoint application was launched).
            return Intel.DAL.ServiceUtils.Private.ServiceUtils.GetLaunchFolder();
        }

        public IExecutionReceipt[] ExecutionReceipts
        {
            get
            {
                return _jobEngine.ExecutionReceipts;
            }
        }

        #region IJobSubmitter Members

        public IExecutionReceipt Submit(IJob job, List<Node> defaultDevices, ExecutionOptions options, object[] mainProcedureParameterValues)
        {
            // A null engine and a failed start are checked separately, so the caller gets a
            // distinct message for each. Both throw instead of passing the job on.
            if (_jobEngine == null)
            {
                throw new JobEngineErrorException("JobService unable to obtain JobEngine.  Job submission ignored.");
            }
            if (_jobEngineErrorDetected)
            {
                throw new JobEngineErrorException("JobService unable to execute submitted job due to an internal error.  Job submission ignored.");
            }

            return _jobEngine.Submit(job, defaultDevices, options, mainProcedureParameterValues);
        }

        #endregion

        #region IJobServicePriviledged Members

        public void Lock()
        {
            if (_jobEngine == null)
            {
                throw new JobEngineErrorException("JobService unable to obtain JobEngine.  Lock ignored.");
            }
            if (_jobEngineErrorDetected)
            {
                throw new JobEngineErrorException("JobService unable to Lock due to an internal error.  Lock ignored.");
            }

            // Lock and UnLock apply the same two checks as Submit before delegating to the engine.
            _jobEngine.Lock();
        }

        public void UnLock()
        {
            if (_jobEngine == null)
            {
                throw new JobEngineErrorException("JobService unable to obtain JobEngine.  UnLock ignored.");
            }
            if (_jobEngineErrorDetected)
            {
                throw new JobEngineErrorException("JobService unable to UnLock due to an internal error.  UnLock ignored.");
            }

            _jobEngine.UnLock();
        }

        public IExecutionReceipt PriorityExecute(IJob job, List<Node> defaultDevices, ExecutionOptions options, params object[] mainProcedureParameterValues)
        {
            // Priority is set on the result of options.Copy(), or on a new ExecutionOptions when
            // options is null. The job then goes through Submit with its engine checks.
            ExecutionOptions opt = options == null ? new ExecutionOptions() : options.Copy();
            opt.PriorityExecute = true;
            return Submit(job, defaultDevices, opt, mainProcedureParameterValues);
        }

        public uint GetRdpiServerHandleForSubmittedJob(ushort jobId)
        {
            // Unlike Submit, Lock and UnLock, this checks only for a missing engine, not for a
            // failed start.
            if (_jobEngine == null)
            {
                throw new JobEngineErrorException("JobService unable to obtain JobEngine.");
            }

            return _jobEngine.GetRdpiServerHandleForSubmittedJob(jobId);
        }

        #endregion

        internal IProcedureCompiler ProcedureCompiler 
        {
            // Exposes the compiler, which is null if it failed to load.
            get { return _procedureCompiler; } 
        }
    }
}
