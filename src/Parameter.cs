/*
 * Holds a formal parameter's name and type, both fixed at construction. ToString prints them as
 * type then name, for example "System.UInt32 pin".
 */
using System;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// A named, typed formal parameter.
    /// </summary>
    [Serializable]
    public class Parameter : IParameter
    {
        public Parameter(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; private set; }

        public Type Type { get; private set; }

        public override string ToString()
        {
            return string.Format("{0} {1}", Type, Name);
        }
    }
}
