using System;
using System.Reflection;
using Intel.DAL.Services.Job;
using Intel.DAL.Services.Job.Impl;

namespace Intel.DAL.Builders.Private.LogicalBuilders.Impl
{
    /// <summary>
    /// Construction builder: records each call on the builder interface as a builder operation
    /// statement of its procedure.
    /// </summary>
    public class ConstructionBuilderProxy : DispatchProxy
    {
        IProcedure _procedure;
        eSupportedBuilders _builderId;

        internal void Init(IProcedure procedure, eSupportedBuilders builderId)
        {
            _procedure = procedure;
            _builderId = builderId;
        }

        protected override object Invoke(MethodInfo targetMethod, object[] args)
        {
            _procedure.AddStatement(new StatementBuilderOperation(_builderId, targetMethod.Name, args));
            return targetMethod.ReturnType.IsValueType && targetMethod.ReturnType != typeof(void) ? Activator.CreateInstance(targetMethod.ReturnType) : null;
        }
    }
}
