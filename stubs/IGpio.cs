// Stand-in for a device builder of the host: general purpose I/O pins.
namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    /// <summary>
    /// Reads and writes the level of a device's GPIO pins.
    /// </summary>
    public interface IGpio : IPluggableBuilder
    {
        bool Read(uint pin);

        void Write(uint pin, bool level);
    }
}
