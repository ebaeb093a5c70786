/*
 * Contract for a procedure: formal parameters plus an ordered list of statements, to which
 * builders and callers append operations, calls to other procedures and returns.
 */
using Intel.DAL.Services.Job.Impl;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// A procedure: formal parameters and an ordered list of statements.
    /// </summary>
    public interface IProcedure
    {
        string Name { get; set; }
        bool ReadOnly { get; }
        IParameter[] Parameters { get; }

        IParameter GetParameter(string name);
        bool ContainsParameter(string name);

        void AddStatement(IStatement statement);
        void AddCall(IProcedure procedure);
        void AddCall(IProcedure procedure, params object[] parameterValues);
        void AddCall(IProcedure procedure, params IExpression[] expressionArguments);
        /// <summary>
        /// When executed, a return skips the rest of the procedure and resumes in its caller.
        /// </summary>
        void AddProcedureReturn();
    }
}
