/*
 * Module hook that, when Initialize is called, registers JobService in the container as the
 * implementation of IJobService.
 */
using Intel.Composite.Interface;

namespace Intel.DAL.Services.Job.Impl
{
    public class JobServiceModule : IModule
    {
        readonly IServiceRegistry _container;

        public JobServiceModule(IServiceRegistry container)
        {
            _container = container;
        }

        void _RegisterServices()
        {
            _container.RegisterServiceType<IJobService, JobService>();
        }

        public void Initialize()
        {
            _RegisterServices();
        }
    }
}
