using Intel.DAL.Common.BinaryUtilities;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Interface for all expressions.
    /// </summary>
    public interface IExpression
    {
        /// <summary>
        /// Access the symbol table to yield the result.
        /// </summary>
        object Evaluate(ISymbolTable variables);


        /// <summary>
        /// If this expression is an lvalue, this should return its name.
        /// </summary>
        void ResolveVariableName(ISymbolTable variables, out string strVariableName, out IndexList bits);


        /// <summary>
        /// Used to reduce this expression into a new expression that is compatible with long running jobs.
        /// </summary>
        /// <param name="symtable">Symbol table to use in reducing this expression.</param>
        /// <returns>Reduced expression.</returns>
        IExpression Reduce(ISymbolTable symtable);
        /// <summary>
        /// Reduces only the lvalue name part of this expression against the table and returns a new
        /// expression; it pairs with ResolveVariableName as Reduce pairs with Evaluate.
        /// </summary>
        IExpression ReduceVariableName(ISymbolTable symtable);
    }
}
