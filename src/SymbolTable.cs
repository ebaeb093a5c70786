/*
 * Keeps symbol values in three kinds of dictionary chosen by ESymbolScope. One is global, one is
 * local to each procedure scope on a stack, and one per procedure name holds statics that outlive
 * its scopes. Callers push a scope when entering a procedure and pop it when leaving. Prefixed
 * strings such as "Global:total" are parsed into scope and name and then use the same lookups.
 * Only the scope and name select a value; lookups never fall back from one scope to another.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Intel.DAL.Common.BinaryUtilities;
using log4net;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Symbols of a running job in three scopes: Global, the current procedure's (one per active
    /// call) and each procedure's static ones, kept by procedure name across calls.
    /// </summary>
    internal class SymbolTable : ISymbolTable
    {
        readonly Dictionary<string, object> _global = new Dictionary<string, object>();
        /// <summary>
        /// Keyed by the name on top of the stack and filled lazily by Scope. Every scope pushed
        /// under one name, recursive or repeated, shares these statics.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, object>> _procedureStatic = new Dictionary<string, Dictionary<string, object>>();
        /// <summary>
        /// The top entry is the current procedure: its key picks the statics and its dictionary
        /// holds the locals, which are dropped on pop.
        /// </summary>
        readonly Stack<KeyValuePair<string, Dictionary<string, object>>> _procedureScopes = new Stack<KeyValuePair<string, Dictionary<string, object>>>();

        public SymbolTable()
        {
            // This unnamed base scope lets CurrentProcedure and ProcedureStatic access work before
            // any push, because Stack.Peek throws on an empty stack.
            PushProcedureScope(string.Empty);
        }

        public ILog Logger { get; set; }

        public object Get(ESymbolScope scope, string name, ESymbolTypeConversion conversionOption, IndexList indices)
        {
            object result;
            if (!TryGet(scope, name, conversionOption, indices, out result))
            {
                throw new JobEngineErrorException(string.Format("Symbol \"{0}\" is not defined in scope {1}.", name, scope));
            }
            return result;
        }

        public bool TryGet(ESymbolScope scope, string name, ESymbolTypeConversion conversionOption, IndexList indices, out object result)
        {
            return Scope(scope).TryGetValue(name, out result);
        }

        public object GetByPrefixedString(string scopePrefixedString, ESymbolTypeConversion conversionOption, IndexList indices)
        {
            SymbolIdentifier symbol = Parse(scopePrefixedString);
            return Get(symbol.scope, symbol.name, conversionOption, indices);
        }

        public bool TryGetByPrefixedString(out object result, string scopePrefixedString, ESymbolTypeConversion conversionOption, IndexList indices)
        {
            SymbolIdentifier symbol = Parse(scopePrefixedString);
            return TryGet(symbol.scope, symbol.name, conversionOption, indices, out result);
        }

        public bool Contains(ESymbolScope scope, string name)
        {
            return Scope(scope).ContainsKey(name);
        }

        public bool ContainsByPrefixedString(string scopePrefixedString)
        {
            return Contains(Parse(scopePrefixedString));
        }

        public bool Contains(SymbolIdentifier symbol)
        {
            return Contains(symbol.scope, symbol.name);
        }

        public void PushProcedureScope(string name)
        {
            // Every push starts empty locals, even for a name already on the stack, so nested
            // calls to one procedure never share locals.
            _procedureScopes.Push(new KeyValuePair<string, Dictionary<string, object>>(name, new Dictionary<string, object>()));
        }

        public void PopProcedureScope()
        {
            // Each pop must match an earlier push. Popping the base scope leaves nothing to Peek
            // for non-Global access.
            _procedureScopes.Pop();
        }

        public void Assign(ESymbolScope scope, string name, object symbol)
        {
            // Overwrites any existing value. A ProcedureStatic assignment creates the procedure's
            // static dictionary when it is missing.
            Scope(scope)[name] = symbol;
        }

        public void AssignByPrefixedString(string scopePrefixedString, object symbol)
        {
            SymbolIdentifier identifier = Parse(scopePrefixedString);
            Assign(identifier.scope, identifier.name, symbol);
        }

        public string ToDebugString()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}: {1}\n", ESymbolScope.Global, CollectionUtils.DictionaryToString(_global));
            sb.AppendFormat("{0}: {1}\n", ESymbolScope.CurrentProcedure, CollectionUtils.DictionaryToString(Scope(ESymbolScope.CurrentProcedure)));
            // Reading the static scope here creates an empty static dictionary for the current
            // procedure if none exists yet.
            sb.AppendFormat("{0}: {1}\n", ESymbolScope.ProcedureStatic, CollectionUtils.DictionaryToString(Scope(ESymbolScope.ProcedureStatic)));
            return sb.ToString();
        }

        Dictionary<string, object> Scope(ESymbolScope scope)
        {
            switch (scope)
            {
                case ESymbolScope.Global:
                    return _global;
                case ESymbolScope.ProcedureStatic:
                    string procedureName = _procedureScopes.Peek().Key;
                    Dictionary<string, object> statics;
                    if (!_procedureStatic.TryGetValue(procedureName, out statics))
                    {
                        statics = new Dictionary<string, object>();
                        _procedureStatic[procedureName] = statics;
                    }
                    return statics;
                // Reached for CurrentProcedure and for any scope value besides Global and
                // ProcedureStatic.
                default:
                    return _procedureScopes.Peek().Value;
            }
        }

        static SymbolIdentifier Parse(string scopePrefixedString)
        {
            SymbolIdentifier symbol = new SymbolIdentifier();
            symbol.path = scopePrefixedString;
            symbol.scope = ESymbolScope.CurrentProcedure;
            symbol.name = scopePrefixedString;
            // "Global:total" has colon 6, so scope Global and name "total"; "local" has no colon
            // and stays a current-procedure symbol. ":x" fails the colon > 0 test, and a prefix
            // Enum.TryParse rejects, such as the differently cased "global:x", also leaves the
            // whole string as the name.
            int colon = scopePrefixedString.IndexOf(':');
            ESymbolScope scope;
            if (colon > 0 && Enum.TryParse(scopePrefixedString.Substring(0, colon), out scope))
            {
                symbol.scope = scope;
                symbol.name = scopePrefixedString.Substring(colon + 1);
            }
            return symbol;
        }
    }
}
