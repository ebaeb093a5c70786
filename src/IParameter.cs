using System;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// A formal parameter: its name and type.
    /// </summary>
    public interface IParameter
    {
        string Name { get; }
        Type Type { get; }
    }
}
