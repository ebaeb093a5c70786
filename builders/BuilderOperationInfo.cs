/*
 * Describes one builder operation from the list of its overloads, keeping each overload's
 * parameters as name and type pairs. Callers can ask for the parameterless overload or for the one
 * matching a signature string, and the attribute, overload and name checks all read the stored
 * methods or name.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Intel.DAL.Services.Job.Impl;

namespace Intel.DAL.Builders.Private.LogicalBuilders.Impl
{
    /// <summary>
    /// One builder operation: all overloads of a builder interface method.
    /// </summary>
    public class BuilderOperationInfo : IBuilderOperationInfo
    {
        readonly List<MethodInfo> _methods;

        public BuilderOperationInfo(string name, List<MethodInfo> methods)
        {
            Name = name;
            _methods = methods;
            ParameterDefinitions = new List<KeyValuePair<string, Type>[]>();
            foreach (MethodInfo method in methods)
            {
                // One entry per overload, in the order of the list passed in.
                ParameterDefinitions.Add(Array.ConvertAll(method.GetParameters(), p => new KeyValuePair<string, Type>(p.Name, p.ParameterType)));
            }
        }

        public string Name { get; private set; }

        public bool HasOverloads
        {
            // Indexing [0] relies on the list never being empty, which BuilderInfo guarantees.
            get { return _methods.Count > 1 || _methods[0].IsAbstract; }
        }

        public bool IsInSchema
        {
            get
            {
                // Only the first overload's OperationAttribute is read; with no attribute the
                // operation counts as part of the schema.
                OperationAttribute operation = _methods[0].GetCustomAttribute<OperationAttribute>();
                return operation == null || operation.Schema;
            }
        }

        public bool IsReadOperation
        {
            // Decided by the name prefix alone and case-sensitively, so "ReadByte" counts and
            // "readByte" does not.
            get { return Name.StartsWith("Read"); }
        }

        public List<KeyValuePair<string, Type>[]> ParameterDefinitions { get; private set; }

        public KeyValuePair<string, Type>[] GetParameters()
        {
            // Returns the parameterless overload, or null when every overload takes parameters.
            return ParameterDefinitions.Find(d => d.Length == 0);
        }

        public KeyValuePair<string, Type>[] GetParameters(string operationSignature)
        {
            // Builds the signature from the operation name and short type names, e.g. Write(int,
            // bool) gives "Write(Int32, Boolean)"; returns null when no overload matches.
            return ParameterDefinitions.Find(d => operationSignature == string.Format("{0}({1})", Name, string.Join(", ", Array.ConvertAll(d, p => p.Value.Name))));
        }
    }
}
