/*
 * Exercises the job service through IJobService: building procedures and jobs, the printed form of
 * a job, builder operations recorded into a procedure, procedure lookups in a node's libraries,
 * argument checks, and the read-only state a job enters once executed. Apart from the module test,
 * which builds its own registry, every test uses the one static service, so procedures and jobs
 * from different tests live side by side in it.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Services.Job;
using Intel.DAL.Services.Job.Example;
using Intel.DAL.Services.Job.Impl;
using Intel.DAL.Services.TargetTopology;
using Xunit;

namespace Tests
{
    public class JobServiceTests
    {
        /// <summary>
        /// Created once for the whole class, through the same module setup the host uses.
        /// </summary>
        static readonly IJobService _service = TestHost.CreateService();

        [Fact]
        public void ModuleStartsServiceWithCompilerFactoryAndEngine()
        {
            Intel.Composite.Interface.ServiceContainer registry = new Intel.Composite.Interface.ServiceContainer();
            // Initialize registers IJobService in the registry; fetching it twice and asserting
            // the same object shows it is registered as a single instance.
            new JobServiceModule(registry).Initialize();

            JobService service = Assert.IsType<JobService>(registry.GetService<IJobService>());
            Assert.Same(service, registry.GetService<IJobService>());
            Assert.IsType<ProcedureCompiler>(service.ProcedureCompiler);
            Assert.NotNull(service.GetBuilder<IGpio>(service.CreateProcedure()));
            // Expecting JobId 1 relies on no job having executed on this service before, which the
            // fresh registry ensures and the shared _service would not.
            Assert.Equal(1, service.CreateJob().Execute(new Node("n")).JobId);
        }

        [Fact]
        public void BuildsAndPrintsJobWithCallAndReturn()
        {
            // Add takes an int and a string, so the call below with 1 and "x" matches its
            // parameters by count and type and is accepted.
            IProcedure add = _service.CreateProcedure("Add", new Parameter("a", typeof(int)), new Parameter("b", typeof(string)));
            IJob job = _service.CreateJob("Print");
            job.Main.AddCall(add, 1, "x");
            job.Main.AddProcedureReturn();

            Assert.True(add.ContainsParameter("b"));
            Assert.Equal(typeof(string), add.GetParameter("b").Type);
            // Each nesting level indents three spaces; a call line is followed by the callee's
            // full definition nested one level deeper, and the job ends with an End Job trailer
            // that repeats its name.
            Assert.Equal(
                "Job Print\n{\n" +
                "   Main( )\n   {\n" +
                "      Procedure Add(1, x)\n" +
                "         Add( System.Int32 a, System.String b )\n         {\n         }\n" +
                "      ProcedureReturn: return statement\n" +
                "   }\n" +
                "} //End Job Print\n",
                job.ToString());
        }

        [Fact]
        public void ConstructionBuilderRecordsOperationsIntoItsProcedure()
        {
            IProcedure procedure = _service.CreateProcedure("Blink");
            IGpio gpio = _service.GetBuilder<IGpio>(procedure);
            // Calls on a procedure's builder append statements to that procedure; Read only
            // records a statement here and returns false.
            gpio.Write(3, true);
            Assert.False(gpio.Read(3));

            // Builders are kept per procedure: the generic and Type overloads return the same
            // object for one procedure, and another procedure gets another builder.
            Assert.Same(gpio, _service.GetBuilder(typeof(IGpio), procedure));
            Assert.NotSame(gpio, _service.GetBuilder<IGpio>(_service.CreateProcedure()));
            // A job created from a procedure without a name prints an empty name, which leaves a
            // trailing space after Job in both the header and the trailer.
            Assert.Equal("Job \n{\n   Blink( )\n   {\n      Gpio: Write: 3, True\n      Gpio: Read: 3\n   }\n} //End Job \n",
                _service.CreateJob(procedure).ToString());
            // Asking for a type that has no builder throws rather than returning null.
            Assert.Throws<JobServiceException>(() => _service.GetBuilder<IDisposable>(procedure));
        }

        [Fact]
        public void LooksUpProceduresOnNode()
        {
            IProcedure reset = _service.CreateProcedure("Reset");
            IProcedure blink = _service.CreateProcedure("Blink");
            ProcedureLibraries libraries = new ProcedureLibraries();
            // A null library name files the procedure as global; Blink goes into the library named
            // Board.
            libraries.AddProcedure(null, reset);
            libraries.AddProcedure("Board", blink);
            Node node = new Node("n");
            node.AddService<IProcedureLibraries>(libraries);

            IProcedure found = null;
            Assert.Same(reset, _service.GetGlobalProcedure(node, "Reset"));
            Assert.True(_service.TryGetGlobalProcedure(node, "Reset", ref found));
            // Only Reset is listed as global, since Blink was filed under Board.
            Assert.Equal(new[] { "Reset" }, _service.GetGlobalProcedureNames(node));
            Assert.Same(blink, _service.GetLibraryProcedure(node, "Blink", "Board"));
            Assert.True(_service.TryGetLibraryProcedure(node, "Blink", "Board", ref found));
            Assert.Same(blink, found);
            // Reset exists only globally, so looking it up in Board fails even though the name is
            // known.
            Assert.False(_service.TryGetLibraryProcedure(node, "Reset", "Board", ref found));
            Assert.Equal(new[] { "Blink" }, _service.GetLibraryProcedureNames(node, "Board"));
            Assert.Equal(new[] { "Board" }, _service.GetLibraryNames(node));
        }

        [Fact]
        public void NodeWithoutLibrariesRefusesLookups()
        {
            Node node = new Node("bare");
            IProcedure found = null;

            // This node carries no IProcedureLibraries service: every Get lookup throws
            // JobServiceException, while the Try lookups return false.
            Assert.Throws<JobServiceException>(() => _service.GetGlobalProcedure(node, "Reset"));
            Assert.Throws<JobServiceException>(() => _service.GetLibraryProcedure(node, "Blink", "Board"));
            Assert.Throws<JobServiceException>(() => _service.GetGlobalProcedureNames(node));
            Assert.Throws<JobServiceException>(() => _service.GetLibraryProcedureNames(node, "Board"));
            Assert.Throws<JobServiceException>(() => _service.GetLibraryNames(node));
            Assert.False(_service.TryGetGlobalProcedure(node, "Reset", ref found));
            Assert.False(_service.TryGetLibraryProcedure(node, "Blink", "Board", ref found));
        }

        [Fact]
        public void CallArgumentsAreCheckedAgainstFormalParameters()
        {
            IProcedure caller = _service.CreateProcedure();
            IProcedure takesInt = _service.CreateProcedure("TakesInt", new Parameter("a", typeof(int)));
            IProcedure takesNothing = _service.CreateProcedure("TakesNothing");

            // Arguments are checked against the formal parameters: two values for one parameter, a
            // string for an int, a null array and one value for none are each refused.
            Assert.Throws<InvalidArgumentException>(() => caller.AddCall(takesInt, 1, 2));
            Assert.Throws<InvalidArgumentException>(() => caller.AddCall(takesInt, "one"));
            Assert.Throws<InvalidArgumentException>(() => caller.AddCall(takesInt, (object[])null));
            Assert.Throws<InvalidArgumentException>(() => caller.AddCall(takesNothing, 1));
            // An empty array matches a procedure with no parameters.
            caller.AddCall(takesNothing, new object[0]);
            // An IExpression argument passes even though it yields a string, because its value is
            // known only when it is evaluated.
            caller.AddCall(takesInt, TestExpression.Value("not checked"));
            // Asking for a parameter name the procedure lacks throws ParameterNotValidException.
            Assert.Throws<ParameterNotValidException>(() => takesInt.GetParameter("b"));
        }

        [Fact]
        public void ProcedureRefusesNullStatementList()
        {
            // The cast picks the statement-list overload; a null list is refused at construction.
            Assert.Throws<JobInvalidException>(() => new Procedure("p", (LinkedList<IStatement>)null));
        }

        [Fact]
        public void ExecutedJobRefusesChanges()
        {
            IProcedure other = _service.CreateProcedure("Other");
            IJob job = _service.CreateJob("Done");
            job.Main.AddCall(other);
            // Executing the job makes it read-only, after which each mutating call on the job or
            // its Main procedure throws JobReadOnlyException, including renames and replacing
            // Main.
            job.Execute(new Node("n"));

            Assert.True(job.ReadOnly);
            Assert.Throws<JobReadOnlyException>(() => job.Main.AddCall(other));
            Assert.Throws<JobReadOnlyException>(() => job.Main.AddCall(other, new object[0]));
            Assert.Throws<JobReadOnlyException>(() => job.Main.AddProcedureReturn());
            Assert.Throws<JobReadOnlyException>(() => job.Main.AddStatement(new StatementLog(TestExpression.Value("x"))));
            Assert.Throws<JobReadOnlyException>(() => job.Main.Name = "Renamed");
            Assert.Throws<JobReadOnlyException>(() => job.Name = "Renamed");
            Assert.Throws<JobReadOnlyException>(() => job.Main = other);
        }
    }
}
