// Stand-in for the RDPI server, which commands the target machines: it only hands out handles.
using System;
using System.Threading;

namespace Intel.DAL.Rdpi
{
    /// <summary>
    /// Hands out a new server handle for each job given to it.
    /// </summary>
    public class RdpiServer
    {
        int _lastHandle;
        bool _open;

        public void Open()
        {
            _open = true;
        }

        public uint AddJob(ushort jobId)
        {
            if (!_open)
            {
                throw new InvalidOperationException(string.Format("RDPI server is not open; job {0} refused.", jobId));
            }
            return (uint)Interlocked.Increment(ref _lastHandle);
        }
    }
}
