/*
 * Post-statement carrying one expression. It derives from StatementLog, which supplies Expr, and
 * has its own visitor overload and a Reduce that yields a new instance.
 */
namespace Intel.DAL.Services.Job.Impl
{
    public class StatementPostMessage : StatementLog, IPostStatement
    {
        public StatementPostMessage(IExpression expr) : base( expr ) {}

        public override string ToString( )
        {
            return string.Format("PostMessage: Expr=\"{0}\"", Expr);
        }

        public override void Access(IJobVisitor visitor)
        {
            if (visitor.AbortVisit)
            {
                throw new Intel.DAL.Services.Job.BuilderOperationAbortedException(
                    "AbortVisit detected, aborting from StatementPostLog.Access()" );
            }

            // The static type of this selects Visit(StatementPostMessage) rather than the
            // StatementLog overload.
            visitor.Visit( this );
        }

        /// <summary>
        /// Builds a fresh statement from the reduced expression and does not change this one.
        /// </summary>
        public IPostStatement Reduce(ISymbolTable symbolTable)
        {
            return new StatementPostMessage( Expr.Reduce( symbolTable ) );
        }
    }
}
