using System;
using System.Collections.Generic;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Builder Operation Info Interface
    /// </summary>
    public interface IBuilderOperationInfo
    {
        /// <summary>
        /// Same as MethodInfo.Name...pruned for overloads.
        /// </summary>
        string Name
        {
            // Overloads collapse to one name here, so the name alone does not pick a signature;
            // use GetParameters with a signature string for that.
            get;
        }


        /// <summary>
        /// Returns true if method is abstract or has overloads.
        /// </summary>
        bool HasOverloads
        {
            // When true, callers must pick a signature from ParameterDefinitions rather than
            // assume there is exactly one.
            get;
        }


        /// <summary>
        /// Returns true if IBuilder is tagged as an OperationAttribute(Schema=false)
        /// </summary>
        bool IsInSchema
        {
            get;
        }


        /// <summary>
        /// True if IBuilder method name begins with 'Read'
        /// </summary>
        bool IsReadOperation
        {
            // Decided from the method name prefix alone, so renaming an operation changes this
            // flag.
            get;
        }


        /// <summary>
        /// List of operation method signatures...each signature is defined as a list of named parameters.
        /// </summary>
        List<KeyValuePair< string, Type >[]> ParameterDefinitions
        {
            // One array per overload signature; each pair holds a parameter name and its type, and
            // an empty array is a signature with no parameters.
            get;
        }


        /// <summary>
        /// Gets an empty operation method signature...i.e. number of parameters in the signature have been left empty.
        /// </summary>
        KeyValuePair<string, Type>[] GetParameters( );


        /// <summary>
        /// Gets an operation method signature matched to the given operationMethodName
        /// </summary>
        KeyValuePair< string, Type >[] GetParameters(string operationSignature);
    }
}
