// Stand-in for the host's list of logical builders.
namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    /// <summary>
    /// The builders known to the host, by base name.
    /// </summary>
    public enum eSupportedBuilders
    {
        Gpio,
    }
}
