/*
 * Lists two options that govern how writeback dout merging is handled.
 */
namespace Intel.DAL.Services.Job.Impl
{
    public enum EWritebackMergeOption
    {
        PreventDoutMerging,
        CollectMergedDout,
    }
}
