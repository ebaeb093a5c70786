namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Call types
    /// </summary>
    public enum ECallType
    {
        /// <summary>
        /// A call to a procedure.
        /// </summary>
        Procedure,

        /// <summary>
        /// A call to a procedure library routine.
        /// </summary>
        ProcedureLibrary,

        /// <summary>
        /// A call to a builder method
        /// </summary>
        BuilderOperation,
    }
}
