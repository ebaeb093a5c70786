// Stand-in for the host container's module contract.
namespace Intel.Composite.Interface
{
    /// <summary>
    /// A module that the host container loads and initialises.
    /// </summary>
    public interface IModule
    {
        void Initialize();
    }
}
