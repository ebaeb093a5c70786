/*
 * Test helpers: one builds a job service the way the host does, the other is a minimal IExpression
 * that wraps a delegate evaluated against the symbol table.
 */
using System;
using Intel.Composite.Interface;
using Intel.DAL.Common.BinaryUtilities;
using Intel.DAL.Services.Job;
using Intel.DAL.Services.Job.Impl;

namespace Tests
{
    /// <summary>
    /// Does the host's part for the tests: a container with the job service module loaded.
    /// </summary>
    static class TestHost
    {
        public static IJobService CreateService()
        {
            ServiceContainer registry = new ServiceContainer();
            new JobServiceModule(registry).Initialize();
            // Each call builds a new container, so each caller gets its own service instance.
            return registry.GetService<IJobService>();
        }
    }

    /// <summary>
    /// An expression as callers hand them in: a value, or a variable read from the symbol table.
    /// </summary>
    class TestExpression : IExpression
    {
        /// <summary>
        /// The delegate computes the value at evaluation time; the name is set only by Variable and
        /// is what ResolveVariableName reports.
        /// </summary>
        readonly Func<ISymbolTable, object> _evaluate;
        readonly string _name;

        TestExpression(Func<ISymbolTable, object> evaluate, string name)
        {
            _evaluate = evaluate;
            _name = name;
        }

        public static TestExpression Value(object value)
        {
            return new TestExpression(table => value, null);
        }

        public static TestExpression Variable(string name)
        {
            // The variable is read by name with no type conversion, so the stored value is
            // returned as it is.
            return new TestExpression(table => table.GetByPrefixedString(name, ESymbolTypeConversion.None, null), name);
        }

        public static TestExpression Of(Func<ISymbolTable, object> evaluate)
        {
            return new TestExpression(evaluate, null);
        }

        public object Evaluate(ISymbolTable variables)
        {
            return _evaluate(variables);
        }

        public void ResolveVariableName(ISymbolTable variables, out string strVariableName, out IndexList bits)
        {
            strVariableName = _name;
            // No bit index list: the expression always refers to the whole variable.
            bits = null;
        }

        public IExpression Reduce(ISymbolTable symtable)
        {
            // Reducing evaluates now and freezes the result as a constant, whereas
            // ReduceVariableName leaves the expression unchanged.
            return Value(Evaluate(symtable));
        }

        public IExpression ReduceVariableName(ISymbolTable symtable)
        {
            return this;
        }
    }
}
