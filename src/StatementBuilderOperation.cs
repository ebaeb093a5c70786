/*
 * A serializable job statement that records a builder call: which builder, the operation name and
 * the actual argument values. Visitors see it as a single element with nothing beneath it to walk.
 */
using System;
using System.Linq;

namespace Intel.DAL.Services.Job.Impl
{
    [SerializableAttribute]
    public class StatementBuilderOperation : StatementBase
    {
        //
        //  Serializable data
        //
        public Intel.DAL.Builders.Private.LogicalBuilders.eSupportedBuilders BuilderID { get; private set; }
        public string OperationName { get; set; }
        public object[] ActualArguments { get; private set; }

        //
        //  Constructors
        //
        public StatementBuilderOperation(Builders.Private.LogicalBuilders.eSupportedBuilders builderID, string opName, object[] actualArguments)
        {
            this.BuilderID = builderID;
            this.OperationName = opName;
            this.ActualArguments = actualArguments;
        }

        //
        //  Any publics  
        //
        public override string ToString()
        {
            // For arguments 1 and 2 the output ends in ": 1, 2", with no brackets around the
            // arguments; a null argument array prints as "NULL ActualArguments".
            return String.Format("{0}: {1}: {2}",
                BuilderID,
                OperationName,
                (ActualArguments != null ? CollectionUtils.ObjectArrayToString(ActualArguments) : "NULL ActualArguments")
                );
        }

        public override void Access(IJobVisitor visitor)
        {
            // An abort requested by the visitor surfaces as a BuilderOperationAbortedException,
            // stopping the walk before this statement is visited.
            if (visitor.AbortVisit)
            {
                throw new BuilderOperationAbortedException("AbortVisit detected, aborting from StatementBuilderOperation.Access()");
            }

            visitor.Visit(this);
        }

    }
}
