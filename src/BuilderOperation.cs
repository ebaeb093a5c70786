/*
 * Describes one operation of a named builder as a call target. It keeps the builder and operation
 * names, a combined "builder.operation" name, and the formal parameters in declared order. Name
 * lookups go through ContainsParameter, which builds a name-keyed dictionary from the positional
 * array on first use and reuses it afterwards; GetParameter relies on that check. When walked by a
 * job visitor, it only honours the visitor's abort flag.
 */
using System.Collections.Generic;
using System.Linq;
using Intel.DAL.Services.Job;

namespace Intel.DAL.Services.Job.Impl
{
    public class BuilderOperation : IVisitableJobElement, ICallTarget
    {
        string _builderName;
        string _operationName;
        IParameter[] _formalParameterListByPosition;
        Dictionary<string, IParameter> _formalParameterListByName;

        public BuilderOperation(string builderName, string operationName, IParameter[] formalParameterList)
        {
            // For builderName "Core" and operationName "Halt", Name becomes "Core.Halt".
            Name = string.Format("{0}.{1}", builderName, operationName);
            _builderName = builderName;
            _operationName = operationName;
            _formalParameterListByPosition = formalParameterList;
            // Left null so the name index is built lazily on the first ContainsParameter call.
            _formalParameterListByName = null;
        }
        public string BuilderName
        {
            get { return _builderName; }
        }

        public string OperationName
        {
            get { return _operationName; }
        }

        public ECallType CallTargetType
        {
            get { return ECallType.BuilderOperation; }
        }

        public string Name
        {
            get;
            private set;
        }

        public IParameter[] Parameters
        {
            get { return _formalParameterListByPosition; }
        }

        public IParameter GetParameter(string name)
        {
            if (!ContainsParameter(name))
            {
                return null;
            }

            return _formalParameterListByName[name];
        }

        public bool ContainsParameter(string name)
        {
            // A null parameter array matches no name, and no index is built.
            if (_formalParameterListByPosition == null)
            {
                return false;
            }

            // The index is built once from the array, and a duplicate parameter name keeps the
            // later entry. Later changes to the array's contents do not show up in the index.
            if (null == _formalParameterListByName)
            {
                _formalParameterListByName = new Dictionary<string, IParameter>(_formalParameterListByPosition.Length);
                foreach (IParameter param in _formalParameterListByPosition)
                {
                    _formalParameterListByName[param.Name] = param;
                }
            }

            if (_formalParameterListByName.ContainsKey(name))
            {
                return true;
            }

            return false;
        }

        public void Access(IJobVisitor visitor)
        {
            // Throws when the visitor has asked for an abort; otherwise it returns without calling
            // any Visit method on the visitor.
            if (visitor.AbortVisit)
            {
                throw new BuilderOperationAbortedException("AbortVisit detected, aborting from BuilderOperation.Access()");
            }

        }
    }
}
