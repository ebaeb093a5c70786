using Intel.DAL.Common.BinaryUtilities;
using log4net;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Symbol Table Interface
    /// </summary>
    public interface ISymbolTable
    {
        /// <summary>
        /// Logger to log messages into.
        /// </summary>
        ILog Logger
        {
            // Settable so the owner can send table messages to a different log.
            get;
            set;
        }


        /// <summary>
        /// Attempts to get the specified object type from the SymbolTable.
        /// If the conversion option is None, the object type in the symbol table
        /// MUST match the desired ObjectType, or an exception will be thrown.
        /// Subyte accesses are supported by using an optional IndexList structure.
        /// </summary>
        object Get(ESymbolScope scope, string name, ESymbolTypeConversion conversionOption, IndexList indices);
        /// <summary>
        /// Non-throwing form of Get: returns false when the symbol cannot be fetched instead of
        /// throwing.
        /// </summary>
        bool TryGet(ESymbolScope scope, string name, ESymbolTypeConversion conversionOption, IndexList indices, out object result);
        /// <summary>
        /// Prefixed forms read the scope from the string itself instead of taking a separate
        /// ESymbolScope argument.
        /// </summary>
        object GetByPrefixedString(string scopePrefixedString, ESymbolTypeConversion conversionOption, IndexList indices);
        /// <summary>
        /// The out parameter comes first here, unlike TryGet, so argument order differs between the
        /// two.
        /// </summary>
        bool TryGetByPrefixedString(out object result, string scopePrefixedString, ESymbolTypeConversion conversionOption, IndexList indices);


        /// <summary>
        /// Determines whether the symbol table contains an identifier with the given name in the given scope.
        /// </summary>
        bool Contains(ESymbolScope scope, string name);
        /// <summary>
        /// Prefixed form of Contains; the scope is taken from the string.
        /// </summary>
        bool ContainsByPrefixedString(string scopePrefixedString);
        /// <summary>
        /// Checks the table using the scope and name fields of the identifier.
        /// </summary>
        bool Contains(SymbolIdentifier symbol);


        /// <summary>
        /// Pushes a new Procedure Scope context onto the stack, this is typically
        /// called when starting a ProcedureLibrary method call.
        /// </summary>
        void PushProcedureScope(string name);


        /// <summary>
        /// Pops the current procedure scope, this is typically called when returning
        /// from a ProcedureLibrary method call.
        /// </summary>
        void PopProcedureScope();


        /// <summary>
        /// Assigns a value to a symbol in the SymbolTable, the SymbolTable is 
        /// responsible for making any necessary conversions from the value being assigned
        /// to the existing table entry.
        /// </summary>
        void Assign(ESymbolScope scope, string name, object symbol);
        /// <summary>
        /// Prefixed form of Assign; as with Assign, the table converts the value to fit the
        /// existing entry.
        /// </summary>
        void AssignByPrefixedString(string scopePrefixedString, object symbol);


        /// <summary>
        /// Converts the contents of the symbol table to a human readable string.
        /// </summary>
        string ToDebugString();
    }
}
