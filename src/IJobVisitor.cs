/*
 * Callback surface for walking a job tree: each visitable element's Access calls the Visit
 * overload for its own type. Job and Procedure get paired Visit and EndVisit calls around their
 * children. Statements get only one Visit, and each post-statement kind has its own overload.
 */
namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Job Visitor Interface
    /// </summary>
    public interface IJobVisitor
    {
        /// <summary>
        /// Access methods check this before dispatch and throw BuilderOperationAbortedException
        /// when it is true, so setting it stops the walk.
        /// </summary>
        bool AbortVisit { get; }

        /// <summary>
        /// Opens the job; EndVisit below closes it once its children are done.
        /// </summary>
        void Visit(Job job);
        void EndVisit(Job job);
        void Visit(Procedure procedure);
        void EndVisit(Procedure procedure);
        void Visit(StatementGenericCall statement);
        void Visit(StatementProcedureReturn procedureReturn);
        void Visit(StatementBuilderOperation statement);
        void Visit(StatementSet statement);
        void Visit(StatementPostSet statement);
        void Visit(StatementAssert statement);
        void Visit(StatementPostAssert statement);
        void Visit(StatementLoop statement);
        void Visit(StatementPostLoop statement);
        void Visit(StatementIf statement);
        void Visit(StatementPostIf statement);
        void Visit(StatementWaitWriteback statement);
        void Visit(StatementWhile statement);
        void Visit(StatementPostWhile statement);
        void Visit(StatementLoopDevices statement);
        void Visit(StatementPostStreamWrite statement);
        void Visit(StatementLog   statement);
        void Visit(StatementPostLog   statement);
        void Visit(StatementMessage   statement);
        void Visit(StatementPostMessage statement );
    }
}
