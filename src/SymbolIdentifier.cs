namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Encapsulation of all relevant symbol table information.
    /// </summary>
    public struct SymbolIdentifier
    {
        /// <summary>
		/// Raw argument from procedure code.
		/// </summary>
		public string path;

		/// <summary>
		/// Scope of path...from enum ESymbolScope.
		/// </summary>
		public ESymbolScope scope;

		/// <summary>
		/// Name portion of path.
		/// </summary>
		public string name;

		/// <summary>
		/// SNL expression as string form.
		/// </summary>
		public string snlExpr;
    }
}
