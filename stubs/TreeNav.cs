// Stand-in for the host's data tree.
using System.Collections.Generic;
using Intel.DAL.Common.IState;

namespace Intel.DAL.Common.DataTree
{
    /// <summary>
    /// A named tree node with a value and ordered children.
    /// </summary>
    public class TreeNav : IStateNav
    {
        public TreeNav(string name, object value, params TreeNav[] children)
        {
            Name = name;
            Value = value;
            Children = new List<IStateNav>(children);
        }

        public string Name { get; private set; }

        public object Value { get; set; }

        public List<IStateNav> Children { get; private set; }
    }
}
