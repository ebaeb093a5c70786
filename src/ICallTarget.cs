using Intel.DAL.Services.Job;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// A callable target inside a job; as an IVisitableJobElement it is walked by the same
    /// IJobVisitor that walks the statements.
    /// </summary>
    public interface ICallTarget : IVisitableJobElement
    {
        /// <summary>
        /// The call type.
        /// </summary>
        ECallType CallTargetType
        {
            get;
        }


        /// <summary>
        /// The named target of the call (i.e. procedure name or builder method name).
        /// </summary>
        string Name
        {
            // Meaning depends on CallTargetType: a procedure name, a procedure library routine, or
            // a builder method name.
            get;
        }


        /// <summary>
        /// The parameter list to pass to the target of the call.
        /// </summary>
        IParameter[] Parameters
        {
            // Parameters bound to this call; check ContainsParameter before GetParameter when a
            // name may not be bound.
            get;
        }


        /// <summary>
        /// Gets a parameter by name.
        /// </summary>
        /// <param name="name">Name of parameter to fetch.</param>
        /// <returns>The parameter with the given name.</returns>
        IParameter GetParameter(string name);


        /// <summary>
        /// Gets a boolean result indicating whether the parameter name has been bound.
        /// </summary>
        bool ContainsParameter(string name);
    }
}
