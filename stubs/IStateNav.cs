// Stand-in for the host's state navigation tree contract.
using System.Collections.Generic;

namespace Intel.DAL.Common.IState
{
    /// <summary>
    /// A node of a named tree with values.
    /// </summary>
    public interface IStateNav
    {
        string Name { get; }

        object Value { get; }

        List<IStateNav> Children { get; }
    }
}
