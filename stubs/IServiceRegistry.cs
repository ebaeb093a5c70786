// Stand-in for the host container's service registry contract.
namespace Intel.Composite.Interface
{
    /// <summary>
    /// Registers service implementations and hands out their instances.
    /// </summary>
    public interface IServiceRegistry
    {
        void RegisterServiceType<TService, TImplementation>() where TImplementation : TService;

        T GetService<T>();
    }
}
