/*
 * Turns a tree into a procedure named after the root, adding one statement per child in child
 * order. A child named "Return" adds a procedure return, and "Call" becomes a library procedure
 * call. Any other name is resolved as "Builder.Operation" through the catalog given to Init, so
 * Init must come first. Unknown names, operations or argument counts raise JobInvalidException.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Common.DataTree;
using Intel.DAL.Common.IState;

namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Compiles a procedure definition tree into a procedure: each child of the root is a
    /// builder operation ("Gpio.Write"), a library procedure "Call" or a "Return".
    /// </summary>
    public class ProcedureCompiler : IProcedureCompiler
    {
        IBuilderCatalog _builderCatalog;

        public void Init(IBuilderCatalog builderCatalog)
        {
            _builderCatalog = builderCatalog;
        }

        public IProcedure CompileProcedure(TreeNav procedureRoot)
        {
            return CompileProcedure((IStateNav)procedureRoot);
        }

        public IProcedure CompileProcedure(IStateNav procedureRoot)
        {
            Procedure procedure = new Procedure(procedureRoot.Name, new IParameter[0]);
            foreach (IStateNav node in procedureRoot.Children)
            {
                // The name tests are exact and case-sensitive, so "return" is taken as a builder
                // operation and rejected.
                if (node.Name == "Return")
                {
                    procedure.AddProcedureReturn();
                }
                else if (node.Name == "Call")
                {
                    procedure.AddStatement(CompileCall(node));
                }
                else
                {
                    procedure.AddStatement(CompileBuilderOperation(node));
                }
            }
            return procedure;
        }

        static IStatement CompileCall(IStateNav node)
        {
            string target = Convert.ToString(node.Value);
            // For "Lib.Sub.Blink", dot is 7, giving library "Lib.Sub" and procedure "Blink". For
            // "Blink", dot is -1, so the library is null and Substring(0) keeps the whole name.
            int dot = target.LastIndexOf('.');
            Dictionary<string, string> arguments = new Dictionary<string, string>();
            foreach (IStateNav argument in node.Children)
            {
                // Argument values are kept as text, keyed by child name; a repeated name keeps its
                // last value.
                arguments[argument.Name] = Convert.ToString(argument.Value);
            }
            return new StatementLibraryProcedureCall(dot < 0 ? null : target.Substring(0, dot), target.Substring(dot + 1), arguments, null);
        }

        IStatement CompileBuilderOperation(IStateNav node)
        {
            string[] parts = node.Name.Split('.');
            IBuilderInfo builder;
            IBuilderOperationInfo operation;
            // "Gpio.Write" splits into two parts and looks up "IGpio", since catalog keys carry
            // the interface's leading I. A name with no dot or with several dots fails here.
            if (parts.Length != 2 || !_builderCatalog.BuilderInfo.TryGetValue("I" + parts[0], out builder))
            {
                throw new JobInvalidException(string.Format("\"{0}\" is not a builder operation, Call or Return.", node.Name));
            }
            if (!builder.Operations.TryGetValue(parts[1], out operation))
            {
                throw new JobInvalidException(string.Format("\"{0}\": builder {1} has no operation {2}.", node.Name, parts[0], parts[1]));
            }
            // Overloads are told apart only by argument count, and the first definition matching
            // the number of children wins.
            KeyValuePair<string, Type>[] definition = operation.ParameterDefinitions.Find(d => d.Length == node.Children.Count);
            if (definition == null)
            {
                throw new JobInvalidException(string.Format("\"{0}\": no overload takes {1} arguments.", node.Name, node.Children.Count));
            }

            IParameter[] parameters = new IParameter[definition.Length];
            object[] values = new object[definition.Length];
            for (int i = 0; i < definition.Length; i++)
            {
                parameters[i] = new Parameter(definition[i].Key, definition[i].Value);
                // Children bind by position, not by name. Convert.ChangeType throws when a value
                // can't become the parameter type, such as text "abc" to UInt32.
                values[i] = Convert.ChangeType(node.Children[i].Value, definition[i].Value);
            }
            return new StatementGenericCall(new BuilderOperation(parts[0], parts[1], parameters), values, EArgumentType.Actual, null);
        }
    }
}
