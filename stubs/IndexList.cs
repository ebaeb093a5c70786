// Stand-in for the host's bit index list; only its type is used.
namespace Intel.DAL.Common.BinaryUtilities
{
    /// <summary>
    /// A list of bit indices into a value.
    /// </summary>
    public class IndexList
    {
    }
}
