namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Base interface implemented by all statement types.
    /// </summary>
    public interface IStatement
    {
        /// <summary>
        /// Implementations check visitor.AbortVisit first, then call the Visit overload for their
        /// own type.
        /// </summary>
        void Access(IJobVisitor visitor);
    }
}
