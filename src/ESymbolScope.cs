namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Symbolic Scopes
    /// </summary>
    public enum ESymbolScope
    {
        /// <summary>
        /// Symbols defined in the scope of the current procedure.
        /// </summary>
        CurrentProcedure,
        
        /// <summary>
        /// Symbols defined in the scope of the current procedure library method.
        /// </summary>
        ProcedureStatic,
        
        /// <summary>
        /// Symbols defined in the scope of the entire job.
        /// </summary>
        Global,
    }
}
