/*
 * Statement holding one expression, which it hands to a visitor through Access.
 */
namespace Intel.DAL.Services.Job.Impl
{
    public class StatementMessage : StatementBase
    {
        public IExpression Expr { get; private set; }

        public StatementMessage(IExpression expr)
        {
            Expr = expr;
        }

        public override string ToString( )
        {
            return string.Format("Message: Expr=\"{0}\"", Expr);
        }

        public override void Access(IJobVisitor visitor)
        {
            // Aborting surfaces as an exception here, so Visit is never reached once the visitor
            // asks to stop.
            if (visitor.AbortVisit)
            {
                throw new Intel.DAL.Services.Job.BuilderOperationAbortedException(
                    "AbortVisit detected, aborting from StatementLog.Access()" );
            }

            // With this typed as StatementMessage, the Visit(StatementMessage) overload is chosen.
            visitor.Visit( this );
        }
    }
}
