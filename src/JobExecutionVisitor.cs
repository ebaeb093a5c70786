/*
 * Executes a job by being the visitor its Access walk calls for each element, statement by
 * statement in order. Builder operations run by reflection on execution builders made for the
 * current device list, and their returned values are appended to the receipt's result list. A
 * procedure call takes two steps: Visit(StatementGenericCall) stores the evaluated arguments and
 * post statements, the next Visit(Procedure) binds them in a new scope, and its EndVisit pops the
 * scope and runs the stored post statements. A return sets a flag under which every later
 * statement does nothing until the returning procedure ends.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Services.TargetTopology;
using log4net;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Visitor that executes a job: builder operations run on execution builders for the target
    /// devices, expressions are evaluated against the symbol table and returned values are
    /// collected as results.
    /// </summary>
    internal class JobExecutionVisitor : IJobVisitor
    {
        readonly IPluggableBuilderFactory _builderFactory;
        readonly ISymbolTable _symbolTable;
        readonly List<object> _results;
        /// <summary>
        /// One entry per entered procedure, holding the post statements of the call that entered
        /// it; an entry is null for Main and for calls without post statements.
        /// </summary>
        readonly Stack<LinkedList<IPostStatement>> _callPostStatements = new Stack<LinkedList<IPostStatement>>();
        /// <summary>
        /// Narrowed to one device inside StatementLoopDevices and restored afterwards.
        /// </summary>
        List<Node> _devices;
        /// <summary>
        /// Values waiting for the next Visit(Procedure); it starts as Main's parameter values, so
        /// Main binds them as its own parameters.
        /// </summary>
        object[] _pendingArguments;
        LinkedList<IPostStatement> _pendingPostStatements;
        /// <summary>
        /// Set by a return statement and cleared when the returning procedure ends; while set,
        /// statements are skipped and loops stop.
        /// </summary>
        bool _returning;
        /// <summary>
        /// Counts procedures reached while returning, so their EndVisit calls are matched off and
        /// do not pop the returning procedure's scope.
        /// </summary>
        int _skippedProcedures;

        public JobExecutionVisitor(IPluggableBuilderFactory builderFactory, List<Node> devices, ISymbolTable symbolTable, List<object> results, object[] mainProcedureParameterValues)
        {
            _builderFactory = builderFactory;
            _devices = devices;
            _symbolTable = symbolTable;
            _results = results;
            _pendingArguments = mainProcedureParameterValues;
        }

        public bool AbortVisit { get; private set; }

        public void Visit(Job job)
        {
        }

        public void EndVisit(Job job)
        {
        }

        public void Visit(Procedure procedure)
        {
            if (_returning)
            {
                // A procedure reached after a return is not entered: no scope is pushed, and its
                // EndVisit only lowers the count.
                _skippedProcedures++;
                return;
            }
            _symbolTable.PushProcedureScope(procedure.Name);
            IParameter[] parameters = procedure.Parameters;
            // Binds values by position; surplus values or parameters are ignored and a null list
            // binds nothing, e.g. parameters (a, b) with values [1] assign a = 1 and leave b
            // unassigned.
            for (int i = 0; parameters != null && _pendingArguments != null && i < parameters.Length && i < _pendingArguments.Length; i++)
            {
                _symbolTable.Assign(ESymbolScope.CurrentProcedure, parameters[i].Name, _pendingArguments[i]);
            }
            // Saves the caller's post statements for EndVisit, then clears the pending values so a
            // nested procedure entered without a call statement does not reuse them.
            _callPostStatements.Push(_pendingPostStatements);
            _pendingArguments = null;
            _pendingPostStatements = null;
        }

        public void EndVisit(Procedure procedure)
        {
            if (_skippedProcedures > 0)
            {
                _skippedProcedures--;
                return;
            }
            // Clearing the flag here stops the return at this procedure's boundary, so the caller
            // goes on after the call.
            _returning = false;
            _symbolTable.PopProcedureScope();
            // Post statements run in the caller's scope, after the callee's scope is gone.
            RunBody(_callPostStatements.Pop());
        }

        public void Visit(StatementGenericCall statement)
        {
            // A library target is resolved on its first visit from the first device's libraries
            // and cached on the target, even while returning.
            LibraryProcedureCallTarget libraryTarget = statement.CallTarget as LibraryProcedureCallTarget;
            if (libraryTarget != null && libraryTarget.TargetProcedure == null)
            {
                libraryTarget.TargetProcedure = GetLibraryProcedure(libraryTarget.Name);
            }
            if (_returning)
            {
                return;
            }

            // Arguments are evaluated in the caller's scope, before the callee pushes its own.
            object[] arguments = GetArguments(statement);
            BuilderOperation operation = statement.CallTarget as BuilderOperation;
            if (operation != null)
            {
                object result = RunOperation(operation.BuilderName, operation.OperationName, arguments);
                // A builder operation called this way keeps its result only under
                // CollectMergedDout, and its post statements run right after it.
                if (result != null && statement.MergeOption == EWritebackMergeOption.CollectMergedDout)
                {
                    _results.Add(result);
                }
                RunBody(statement.PostStatements);
            }
            else
            {
                // For a procedure call the values wait for the Visit(Procedure) that follows, so
                // the walk must enter the target procedure next.
                _pendingArguments = arguments;
                _pendingPostStatements = statement.PostStatements;
            }
        }

        public void Visit(StatementProcedureReturn procedureReturn)
        {
            _returning = true;
        }

        public void Visit(StatementBuilderOperation statement)
        {
            if (_returning)
            {
                return;
            }
            // The builder id's name, e.g. Gpio, becomes "IGpio" in the factory lookup; every
            // non-null return value is collected.
            object result = RunOperation(statement.BuilderID.ToString(), statement.OperationName, statement.ActualArguments);
            if (result != null)
            {
                _results.Add(result);
            }
        }

        public void Visit(StatementSet statement)
        {
            if (!_returning)
            {
                Assign(statement.Var, statement.Expr.Evaluate(_symbolTable));
            }
        }

        public void Visit(StatementPostSet statement)
        {
            // Gets the same assignment as a plain StatementSet.
            Visit((StatementSet)statement);
        }

        public void Visit(StatementAssert statement)
        {
            // The value goes through Convert.ToBoolean, so 0 fails and the text "true" passes; a
            // failure aborts the job with the statement's text in the message.
            if (!_returning && !Convert.ToBoolean(statement.Expr.Evaluate(_symbolTable)))
            {
                throw new JobEngineErrorException(string.Format("Assertion failed: {0}", statement));
            }
        }

        public void Visit(StatementPostAssert statement)
        {
            Visit((StatementAssert)statement);
        }

        public void Visit(StatementLoop statement)
        {
            RunLoop(statement.Var, statement.Indices, statement.StatementBody);
        }

        public void Visit(StatementPostLoop statement)
        {
            RunLoop(statement.Var, statement.Indices, statement.StatementBody);
        }

        public void Visit(StatementIf statement)
        {
            RunIf(statement, statement.StatementBody);
        }

        public void Visit(StatementPostIf statement)
        {
            RunIf(statement, statement.StatementBody);
        }

        public void Visit(StatementWaitWriteback statement)
        {
            if (!_returning)
            {
                Assign(statement.PostVar, statement.Var.Evaluate(_symbolTable));
            }
        }

        public void Visit(StatementWhile statement)
        {
            RunWhile(statement, statement.StatementBody);
        }

        public void Visit(StatementPostWhile statement)
        {
            RunWhile(statement, statement.StatementBody);
        }

        public void Visit(StatementLoopDevices statement)
        {
            // Runs the body once per device with the device list narrowed to that one device, so
            // operations and library lookups target it, then restores the full list.
            List<Node> devices = _devices;
            foreach (Node device in devices)
            {
                if (_returning)
                {
                    break;
                }
                _devices = new List<Node>() { device };
                RunBody(statement.StatementBody);
            }
            _devices = devices;
        }

        public void Visit(StatementPostStreamWrite statement)
        {
            if (!_returning)
            {
                // The logger name comes from evaluating NameExpr, and the logger is taken from the
                // PublicLogging repository.
                PublicLog(Convert.ToString(statement.NameExpr.Evaluate(_symbolTable)), statement.Expr);
            }
        }

        public void Visit(StatementLog statement)
        {
            if (!_returning)
            {
                _symbolTable.Logger.Info(statement.Expr.Evaluate(_symbolTable));
            }
        }

        public void Visit(StatementPostLog statement)
        {
            Visit((StatementLog)statement);
        }

        public void Visit(StatementMessage statement)
        {
            if (!_returning)
            {
                // Both message statement kinds log under the StatementMessage logger name.
                PublicLog(typeof(StatementMessage).Name, statement.Expr);
            }
        }

        public void Visit(StatementPostMessage statement)
        {
            if (!_returning)
            {
                PublicLog(typeof(StatementMessage).Name, statement.Expr);
            }
        }

        void RunBody(IEnumerable<IStatement> body)
        {
            // A null body counts as empty.
            if (body == null)
            {
                return;
            }
            foreach (IStatement statement in body)
            {
                if (_returning)
                {
                    // A return inside the body skips its remaining statements.
                    break;
                }
                statement.Access(this);
            }
        }

        void RunLoop(string variable, IExpression indices, IEnumerable<IStatement> body)
        {
            if (_returning)
            {
                return;
            }
            // Indices must evaluate to an IEnumerable or the cast throws; the loop variable is
            // reassigned for each index.
            foreach (object index in (IEnumerable)indices.Evaluate(_symbolTable))
            {
                if (_returning)
                {
                    break;
                }
                _symbolTable.AssignByPrefixedString(variable, index);
                RunBody(body);
            }
        }

        void RunIf(StatementIf statement, IEnumerable<IStatement> body)
        {
            if (!_returning && Test(statement.LExpr, statement.Conditional, statement.RExpr))
            {
                RunBody(body);
            }
        }

        void RunWhile(StatementWhile statement, IEnumerable<IStatement> body)
        {
            // The condition is tested before each pass, and a return in the body ends the loop at
            // the next test.
            while (!_returning && Test(statement.LExpr, statement.Conditional, statement.RExpr))
            {
                RunBody(body);
            }
        }

        bool Test(IExpression left, EConditionalTestType conditional, IExpression right)
        {
            // Uses Comparer.Default, so both sides must be comparable with each other: 3 and 3
            // compare to 0 and EQ holds, while an Int32 against an Int64 of the same value throws
            // ArgumentException.
            int comparison = Comparer.Default.Compare(left.Evaluate(_symbolTable), right.Evaluate(_symbolTable));
            switch (conditional)
            {
                case EConditionalTestType.EQ:
                    return comparison == 0;
                case EConditionalTestType.NE:
                    return comparison != 0;
                case EConditionalTestType.GT:
                    return comparison > 0;
                case EConditionalTestType.LT:
                    return comparison < 0;
                case EConditionalTestType.GTE:
                    return comparison >= 0;
                default:
                    // Any value not listed above, LTE included, is treated as less than or equal.
                    return comparison <= 0;
            }
        }

        void Assign(IExpression variable, object value)
        {
            string name;
            IndexList bits;
            // Resolves the target expression to its variable name, and the whole value is assigned
            // under that name.
            variable.ResolveVariableName(_symbolTable, out name, out bits);
            _symbolTable.AssignByPrefixedString(name, value);
        }

        void PublicLog(string loggerName, IExpression expr)
        {
            LogManager.GetLogger("PublicLogging", loggerName).Info(expr.Evaluate(_symbolTable));
        }

        object[] GetArguments(StatementGenericCall statement)
        {
            object[] values = statement.Arguments;
            // Expression arguments are evaluated now; parsed library-call arguments are text
            // converted to each formal parameter's type; any other form is passed as stored.
            if (statement.ArgumentsType == EArgumentType.IExpression && values != null)
            {
                values = Array.ConvertAll(values, argument => ((IExpression)argument).Evaluate(_symbolTable));
            }
            else if (statement.ArgumentsType == EArgumentType.ParsingNeeded)
            {
                Dictionary<string, string> parsed = ((StatementLibraryProcedureCall)statement).ParsedIJLExprArguments;
                // Values follow the callee's parameter order, looked up by name, e.g. an Int32
                // parameter with text "5" gets 5; a name absent from the parsed arguments throws
                // KeyNotFoundException.
                values = Array.ConvertAll(statement.CallTarget.Parameters, parameter => Convert.ChangeType(parsed[parameter.Name], parameter.Type));
            }
            return values;
        }

        object RunOperation(string builderName, string operationName, object[] arguments)
        {
            // A new execution builder is made for every operation, for the current device list.
            object builder = _builderFactory.GetExecutionBuilder(builderName, _devices);
            // Late-bound call by name: the runtime picks the overload that fits the arguments, and
            // an exception thrown by the operation arrives wrapped in TargetInvocationException.
            return builder.GetType().InvokeMember(operationName, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, builder, arguments);
        }

        Procedure GetLibraryProcedure(string name)
        {
            // Only the first device's libraries are consulted; an empty device list throws
            // ArgumentOutOfRangeException.
            IProcedureLibraries libraries = _devices[0].GetService<IProcedureLibraries>();
            if (libraries == null)
            {
                throw new JobEngineErrorException(string.Format("Device {0} has no procedure libraries; \"{1}\" cannot be called.", _devices[0].Name, name));
            }
            int dot = name.LastIndexOf('.');
            // A dotted name splits at its last dot, e.g. "Board.LedOn" looks up LedOn in Board and
            // "A.B.C" looks up C in library "A.B"; a name without a dot is looked up among the
            // global procedures.
            IProcedure procedure = dot < 0 ? libraries.GetProcedure(name) : libraries.GetProcedure(name.Substring(dot + 1), name.Substring(0, dot));
            // The cast needs the library to hold Procedure instances.
            return (Procedure)procedure;
        }
    }
}
