// Stand-in for the host's builder marker interface.
namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    /// <summary>
    /// Marks an interface as a pluggable builder for the builder catalog.
    /// </summary>
    public interface IPluggableBuilder
    {
    }
}
