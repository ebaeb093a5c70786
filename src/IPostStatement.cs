/*
 * Statement that Reduce can rebuild against a symbol table into another post-statement.
 */
namespace Intel.DAL.Services.Job.Impl
{
    public interface IPostStatement : IStatement
    {
        IPostStatement Reduce(ISymbolTable symbolTable);
    }
}
