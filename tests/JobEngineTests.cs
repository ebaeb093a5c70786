/*
 * Drives jobs end to end through a job service built by TestHost. Builder calls and statements are
 * recorded into a job's Main procedure, then Execute runs them on nodes. Each Read result is
 * appended in order to the receipt's Results. The tests cover locking and priority execution,
 * calls and returns, control-flow statements, device loops, post statements, parameter binding and
 * engine start failure. Most tests share one service, but the locking test builds its own so its
 * lock affects no other test.
 */
using System.Collections.Generic;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Services.Job;
using Intel.DAL.Services.Job.Impl;
using Intel.DAL.Services.TargetTopology;
using Xunit;

namespace Tests
{
    public class JobEngineTests
    {
        /// <summary>
        /// Receipts from every test using this service collect in its ExecutionReceipts, so tests
        /// only check that their own receipt is contained.
        /// </summary>
        static readonly IJobService _service = TestHost.CreateService();

        static StatementBuilderOperation Gpio(string operation, params object[] arguments)
        {
            return new StatementBuilderOperation(eSupportedBuilders.Gpio, operation, arguments);
        }

        static BuilderOperation GpioWrite()
        {
            // Matches Gpio Write's pin and level signature, for statements whose arguments are
            // expressions.
            return new BuilderOperation("Gpio", "Write", new IParameter[] { new Parameter("pin", typeof(uint)), new Parameter("level", typeof(bool)) });
        }

        [Fact]
        public void ExecutesBuilderOperationsOnNodeAndBecomesReadOnly()
        {
            Node node = new Node("n");
            IJob job = _service.CreateJob("Blink");
            // Calls on this builder are only recorded into Main, and results appear at Execute.
            // Pin 3 was written true, while pin 4 was never written and reads false.
            IGpio gpio = _service.GetBuilder<IGpio>(job.Main);
            gpio.Write(3, true);
            gpio.Read(3);
            gpio.Read(4);

            IExecutionReceipt receipt = job.Execute(node);

            Assert.True(receipt.Completed);
            Assert.Null(receipt.Error);
            Assert.Equal(new object[] { true, false }, receipt.Results);
            Assert.Contains(receipt, _service.ExecutionReceipts);
            // After execution the job is read-only, and the builder obtained earlier refuses
            // further recording.
            Assert.True(job.ReadOnly);
            Assert.Throws<JobReadOnlyException>(() => gpio.Write(4, true));
        }

        [Fact]
        public void LockedQueueHoldsJobsUntilUnLockWhilePriorityJobsRun()
        {
            IJobService service = TestHost.CreateService();
            IJobServicePriviledged priviledged = (IJobServicePriviledged)service;
            List<Node> devices = new List<Node>() { new Node("n") };
            IJob waiting = service.CreateJob("Waiting");
            service.GetBuilder<IGpio>(waiting.Main).Read(1);
            IJob urgent = service.CreateJob("Urgent");
            service.GetBuilder<IGpio>(urgent.Main).Write(1, true);

            priviledged.Lock();
            // While locked, the waiting job is held and its receipt stays incomplete.
            // PriorityExecute runs the urgent job anyway and clears options.PriorityExecute.
            IExecutionReceipt waitingReceipt = waiting.Execute(devices);
            ExecutionOptions options = new ExecutionOptions();
            IExecutionReceipt urgentReceipt = priviledged.PriorityExecute(urgent, devices, options);

            Assert.False(waitingReceipt.Completed);
            Assert.True(urgentReceipt.Completed);
            Assert.False(options.PriorityExecute);
            priviledged.UnLock();
            // UnLock runs the held job after the urgent one has written pin 1, so the read gives
            // true. Receipts stay in submission order, each job gets its own RDPI handle, and
            // unknown id 99 throws.
            Assert.True(waitingReceipt.Completed);
            Assert.Equal(new object[] { true }, waitingReceipt.Results);
            Assert.Equal(new[] { waitingReceipt, urgentReceipt }, service.ExecutionReceipts);
            Assert.NotEqual(priviledged.GetRdpiServerHandleForSubmittedJob(waitingReceipt.JobId), priviledged.GetRdpiServerHandleForSubmittedJob(urgentReceipt.JobId));
            Assert.Throws<JobEngineErrorException>(() => priviledged.GetRdpiServerHandleForSubmittedJob(99));
        }

        [Fact]
        public void PostStatementIsReducedAgainstSymbolTable()
        {
            SymbolTable table = new SymbolTable();
            table.AssignByPrefixedString("Global:count", 5);
            StatementPostSet set = new StatementPostSet(TestExpression.Variable("total"), TestExpression.Variable("Global:count"));

            // Reduce should capture Global:count as 5, so assigning 6 afterwards leaves the
            // reduced expression at 5. The target variable object is reused.
            StatementPostSet reduced = (StatementPostSet)set.Reduce(table);
            table.AssignByPrefixedString("Global:count", 6);

            Assert.Equal(5, reduced.Expr.Evaluate(table));
            Assert.Same(set.Var, reduced.Var);
        }

        [Fact]
        public void ReturnSkipsRestOfProcedureAndCallerGoesOn()
        {
            IProcedure callee = _service.CreateProcedure("Callee");
            callee.AddStatement(Gpio("Write", 5u, true));
            callee.AddProcedureReturn();
            // The return stops the callee before its second write, so pin 5 reads true and pin 6
            // false.
            callee.AddStatement(Gpio("Write", 6u, true));
            IJob job = _service.CreateJob("Return");
            job.Main.AddCall(callee);
            job.Main.AddStatement(Gpio("Read", 5u));
            job.Main.AddStatement(Gpio("Read", 6u));

            Assert.Equal(new object[] { true, false }, job.Execute(new Node("n")).Results);
        }

        [Fact]
        public void ExpressionStatementsDriveControlFlow()
        {
            IJob job = _service.CreateJob("Flow");
            job.Main.AddStatement(new StatementSet(TestExpression.Variable("Global:n"), TestExpression.Value(0)));
            // n counts from 0 up to 3, so the EQ branch writes pin 1 and the GT branch skips pin
            // 3. The loop writes pins 2 and 4 through expression arguments, so reads give true,
            // true, false, true.
            job.Main.AddStatement(new StatementWhile(TestExpression.Variable("Global:n"), EConditionalTestType.LT, TestExpression.Value(3),
                new LinkedList<IStatement>(new IStatement[] { new StatementSet(TestExpression.Variable("Global:n"), TestExpression.Of(t => (int)t.GetByPrefixedString("Global:n", ESymbolTypeConversion.None, null) + 1)) })));
            job.Main.AddStatement(new StatementIf(TestExpression.Variable("Global:n"), EConditionalTestType.EQ, TestExpression.Value(3),
                new LinkedList<IStatement>(new IStatement[] { Gpio("Write", 1u, true) })));
            job.Main.AddStatement(new StatementIf(TestExpression.Variable("Global:n"), EConditionalTestType.GT, TestExpression.Value(3),
                new LinkedList<IStatement>(new IStatement[] { Gpio("Write", 3u, true) })));
            job.Main.AddStatement(new StatementLoop("i", TestExpression.Value(new uint[] { 2, 4 }),
                new LinkedList<IStatement>(new IStatement[] { new StatementGenericCall(GpioWrite(), new object[] { TestExpression.Variable("i"), TestExpression.Value(true) }, EArgumentType.IExpression, null) })));
            for (uint pin = 1; pin <= 4; pin++)
            {
                job.Main.AddStatement(Gpio("Read", pin));
            }

            IExecutionReceipt receipt = job.Execute(new Node("n"));

            Assert.Null(receipt.Error);
            Assert.Equal(new object[] { true, true, false, true }, receipt.Results);
        }

        [Fact]
        public void LoopDevicesAimsOperationsAtEachDevice()
        {
            Node first = new Node("first");
            Node second = new Node("second");
            IJob job = _service.CreateJob("Devices");
            // The body runs once per device, with writes aimed only at the current device. Each
            // read therefore precedes its own device's write and gives false. A new Gpio on the
            // second node then sees pin 2 set, since levels are kept per node.
            job.Main.AddStatement(new StatementLoopDevices(new LinkedList<IStatement>(new IStatement[] { Gpio("Read", 2u), Gpio("Write", 2u, true) })));

            IExecutionReceipt receipt = job.Execute(new List<Node>() { first, second });

            Assert.Equal(new object[] { false, false }, receipt.Results);
            Assert.True(new Gpio(new List<Node>() { second }).Read(2));
        }

        [Fact]
        public void FailingAssertAfterCallEndsJobWithError()
        {
            IProcedure callee = _service.CreateProcedure("Callee");
            IJob job = _service.CreateJob("Assert");
            // The called procedure is empty, and its false assert post statement ends the job. The
            // receipt completes with a JobEngineErrorException, and the later read never runs.
            job.Main.AddStatement(new StatementGenericCall((ICallTarget)callee, null, EArgumentType.Actual,
                new LinkedList<IPostStatement>(new IPostStatement[] { new StatementPostAssert(TestExpression.Value(false)) })));
            job.Main.AddStatement(Gpio("Read", 1u));

            IExecutionReceipt receipt = job.Execute(new Node("n"));

            Assert.True(receipt.Completed);
            Assert.IsType<JobEngineErrorException>(receipt.Error);
            Assert.Empty(receipt.Results);
            Assert.True(job.ReadOnly);
        }

        [Fact]
        public void MainParameterValuesAreBoundByPosition()
        {
            IProcedure main = _service.CreateProcedure("Main", new Parameter("pin", typeof(uint)), new Parameter("level", typeof(bool)));
            main.AddStatement(new StatementGenericCall(GpioWrite(), new object[] { TestExpression.Variable("pin"), TestExpression.Variable("level") }, EArgumentType.IExpression, null));
            main.AddStatement(Gpio("Read", 9u));

            // The extra Execute values 9u and true bind to pin and level by position, so pin 9
            // reads true.
            Assert.Equal(new object[] { true }, _service.CreateJob(main).Execute(new Node("n"), 9u, true).Results);
        }

        [Fact]
        public void EngineThatFailedToStartRefusesSubmissions()
        {
            JobEngine engine = new JobEngine();
            IJob job = _service.CreateJob();

            // A JobEngine that was never started refuses Submit. Start(null) throws, and the
            // engine still refuses Submit afterwards.
            Assert.Throws<JobEngineErrorException>(() => engine.Submit(job, new List<Node>(), null, null));
            Assert.Throws<JobEngineErrorException>(() => engine.Start(null));
            Assert.Throws<JobEngineErrorException>(() => engine.Submit(job, new List<Node>(), null, null));
        }
    }
}
