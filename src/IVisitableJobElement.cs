namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// This interface is implemented by all job elements...i.e. those that may
    /// be visited by an instance of an IJobVisitor.
    /// </summary>
    public interface IVisitableJobElement
    {
        /// <summary>
        /// Double dispatch entry: the element calls the visitor's Visit overload for its own type,
        /// so visitors never need type tests.
        /// </summary>
        void Access(IJobVisitor visitor);
    }
}
