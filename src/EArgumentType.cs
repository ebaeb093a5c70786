/*
 * Tags an argument by one of three listed forms it can take.
 */
namespace Intel.DAL.Services.Job.Impl
{
    public enum EArgumentType
    {
        Actual,
        IExpression,
        ParsingNeeded
    }
}
