// Stand-in for the host's builder operation attribute.
using System;

namespace Intel.DAL.Builders.Private.LogicalBuilders
{
    /// <summary>
    /// Tags a builder operation; Schema = false keeps it out of the schema.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class OperationAttribute : Attribute
    {
        public OperationAttribute()
        {
            Schema = true;
        }

        public bool Schema { get; set; }
    }
}
