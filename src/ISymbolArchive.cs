using System.Collections.Generic;

namespace Intel.DAL.Services.Job.Impl
{
    public interface ISymbolArchive
    {
        /// <summary>
        /// Gets a container of adressable symbol records having defined ESymbolScope.CurrentProcedure scope.
        /// </summary>
        Dictionary<string,  object > ProcedureScope
        {
            get;
        }

        /// <summary>
        /// Copies the archived symbols into the given table; ProcedureScope holds only the records
        /// with CurrentProcedure scope.
        /// </summary>
        void LoadInto(ISymbolTable destSymbolTable);
    }
}
