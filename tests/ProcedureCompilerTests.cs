/*
 * Tests compiling TreeNav definitions into procedures: each child of the root becomes one
 * statement, either a builder operation named Builder.Operation with its arguments as children, a
 * Return, or a Call whose value names a library and procedure resolved through a node. Definitions
 * the compiler cannot handle are refused with a JobInvalidException naming the node.
 */
using System.Collections.Generic;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Common.DataTree;
using Intel.DAL.Services.Job;
using Intel.DAL.Services.Job.Example;
using Intel.DAL.Services.TargetTopology;
using Xunit;

namespace Tests
{
    public class ProcedureCompilerTests
    {
        static readonly IJobService _service = TestHost.CreateService();

        [Fact]
        public void CompilesPrintsAndExecutesDefinition()
        {
            // TreeNav takes a name, a value and children; the statements follow child order, so
            // Return sits between the Read and the final Write.
            TreeNav blink = new TreeNav("Blink", null,
                new TreeNav("Gpio.Write", null, new TreeNav("pin", "3"), new TreeNav("level", "True")),
                new TreeNav("Gpio.Read", null, new TreeNav("pin", "3")),
                new TreeNav("Return", null),
                new TreeNav("Gpio.Write", null, new TreeNav("pin", "3"), new TreeNav("level", "False")));

            // CompileProcedureDef needs no node, which is enough here since the definition holds
            // no Call.
            IJob job = _service.CreateJob("Compiled", _service.CompileProcedureDef(blink));

            Assert.Equal(
                "Job Compiled\n{\n   Blink( )\n   {\n" +
                "      BuilderOperation Gpio.Write(3, True)\n      BuilderOperation Gpio.Read(3)\n" +
                "      ProcedureReturn: return statement\n      BuilderOperation Gpio.Write(3, False)\n" +
                "   }\n} //End Job Compiled\n",
                job.ToString());
            // Only the Read contributes a result, and it returns the True just written to pin 3.
            Assert.Equal(new object[] { true }, job.Execute(new Node("n")).Results);
        }

        [Fact]
        public void CompiledCallIsResolvedFromNodeLibraries()
        {
            IProcedure pulse = _service.CreateProcedure("Pulse", new Parameter("pin", typeof(uint)));
            // The pin argument is a variable expression, so its value is looked up in the symbol
            // table when the statement runs, where it holds the value the caller passed for the
            // pin parameter.
            pulse.AddStatement(new Intel.DAL.Services.Job.Impl.StatementGenericCall(
                new Intel.DAL.Services.Job.Impl.BuilderOperation("Gpio", "Write", new IParameter[] { new Parameter("pin", typeof(uint)), new Parameter("level", typeof(bool)) }),
                new object[] { TestExpression.Variable("pin"), TestExpression.Value(true) }, Intel.DAL.Services.Job.Impl.EArgumentType.IExpression, null));
            ProcedureLibraries libraries = new ProcedureLibraries();
            libraries.AddProcedure("Board", pulse);
            Node node = new Node("n");
            node.AddService<IProcedureLibraries>(libraries);
            // The Call value Board.Pulse names the library and then the procedure; compiling with
            // the node lets the compiler find it there.
            TreeNav definition = new TreeNav("Main", null,
                new TreeNav("Call", "Board.Pulse", new TreeNav("pin", "7")),
                new TreeNav("Gpio.Read", null, new TreeNav("pin", "7")));

            // The same node is used for compiling and executing, so the library that resolved the
            // call is present at run time too.
            IExecutionReceipt receipt = _service.CreateJob(_service.CompileProcedureDefinition(definition, node)).Execute(node);

            Assert.Null(receipt.Error);
            // Pulse writes true to pin 7, so the following Read of pin 7 yields true as the only
            // result.
            Assert.Equal(new object[] { true }, receipt.Results);
        }

        /// <summary>
        /// Cases: an operation on Uart, an unknown Gpio operation, a Gpio Write with one argument
        /// where the compiled Write above takes pin and level, and a Loop statement.
        /// </summary>
        [Theory]
        [InlineData("Uart.Write", 2)]
        [InlineData("Gpio.Toggle", 1)]
        [InlineData("Gpio.Write", 1)]
        [InlineData("Loop", 0)]
        public void RefusesNodesItCannotCompile(string name, int argumentCount)
        {
            TreeNav node = new TreeNav(name, null);
            // Each argument child is named arg with value 1; only the count varies between cases.
            for (int i = 0; i < argumentCount; i++)
            {
                node.Children.Add(new TreeNav("arg", "1"));
            }

            JobInvalidException error = Assert.Throws<JobInvalidException>(() => _service.CompileProcedureDef(new TreeNav("Bad", null, node)));
            // The message must name the offending node so the failing statement can be found.
            Assert.Contains(name, error.Message);
        }
    }
}
