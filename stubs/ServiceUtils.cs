// Stand-in for the host's service utilities.
using System;

namespace Intel.DAL.ServiceUtils.Private
{
    /// <summary>
    /// Helpers for services running inside the host.
    /// </summary>
    public static class ServiceUtils
    {
        public static string GetLaunchFolder()
        {
            return AppContext.BaseDirectory;
        }
    }
}
