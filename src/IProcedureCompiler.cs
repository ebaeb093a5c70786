using Intel.DAL.Common.IState;
using Intel.DAL.Common.DataTree;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Service Interface for the Procedure Compiler
    /// </summary>
    public interface IProcedureCompiler
    {
        /// <summary>
        /// Compiles the given procedure root into an executable procedure.
        /// </summary>
        /// <param name="procedureRoot">IStateNav structure representing procedure.</param>
        /// <returns>Executable procedure object.</returns>
        IProcedure CompileProcedure(IStateNav procedureRoot);
        /// <summary>
        /// Same compilation from a TreeNav source; like the IStateNav overload, it needs Init with
        /// an initialized builder catalog to have run first.
        /// </summary>
        IProcedure CompileProcedure(TreeNav procedureRoot);


        /// <summary>
        /// This method MUST be called prior to using the procedure compiler,
        /// as this is the mechanism for initializing the compiler's dependence
        /// on the builder catalog.
        /// </summary>
        /// <param name="builderCatalog">Initialized Builder Catalog</param>
        void Init( IBuilderCatalog builderCatalog );
    }
}
