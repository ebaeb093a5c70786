namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Symbolic Scope used when checking which symbols to archive
    /// </summary>
    public enum ESymbolArchiveScope
    {
        /// <summary>
        /// Symbols defined in the scope of the current procedure.
        /// </summary>
        CurrentProcedure,
    }
}
