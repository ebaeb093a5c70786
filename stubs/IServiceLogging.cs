// Stand-in for the host's logging service; only its type is used.
namespace Intel.DAL.Services.Logging
{
    /// <summary>
    /// The host's logging service.
    /// </summary>
    public interface IServiceLogging
    {
    }
}
