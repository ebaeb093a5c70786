using Intel.Composite.Interface;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Creates the job engine that JobService submits to.
    /// </summary>
    public static class JobEngineFactory
    {
        public static IJobEngine Instance(IServiceRegistry serviceRegistry)
        {
            return new JobEngine();
        }
    }
}
