/*
 * Checks that BuilderCatalog, given the test output folder, lists builder interfaces under their
 * interface names with their operations, flags and overloads. Also checks that SymbolTable keeps
 * global, local and per-procedure static symbols apart across scope pushes and pops.
 */
using System;
using System.Collections.Generic;
using Intel.DAL.Builders.Private.LogicalBuilders;
using Intel.DAL.Builders.Private.LogicalBuilders.Impl;
using Intel.DAL.Services.Job.Impl;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Reset is tagged to stay out of the schema, ReadLevel returns a value, and Set has two
    /// overloads.
    /// </summary>
    public interface ITestBuilder : IPluggableBuilder
    {
        [Operation(Schema = false)]
        void Reset();

        bool ReadLevel(uint pin);

        void Set(uint pin);

        void Set(uint pin, bool level);
    }

    public class BuilderCatalogTests
    {
        [Fact]
        public void CatalogsBuilderInterfacesWithTheirOperations()
        {
            BuilderCatalog catalog = new BuilderCatalog();
            catalog.Init(AppContext.BaseDirectory);

            Assert.Equal(typeof(IGpio), catalog.BuilderInfo["IGpio"].InterfaceType);
            Dictionary<string, IBuilderOperationInfo> operations = catalog.BuilderInfo["ITestBuilder"].Operations;
            // Both Set overloads share one key, and keys are expected in declaration order.
            Assert.Equal(new[] { "Reset", "ReadLevel", "Set" }, operations.Keys);
            Assert.False(operations["Reset"].IsInSchema);
            Assert.True(operations["Set"].IsInSchema);
            Assert.True(operations["ReadLevel"].IsReadOperation);
            Assert.False(operations["Set"].IsReadOperation);
            Assert.Equal(2, operations["Set"].ParameterDefinitions.Count);
            Assert.Empty(operations["Reset"].GetParameters());
            // Without a signature, the single-overload Reset gives its empty list, while
            // overloaded Set gives null. With "Set(UInt32, Boolean)" the names and types come back
            // in order, and an unknown signature gives null.
            Assert.Null(operations["Set"].GetParameters());
            Assert.Equal(new[] { new KeyValuePair<string, Type>("pin", typeof(uint)), new KeyValuePair<string, Type>("level", typeof(bool)) },
                operations["Set"].GetParameters("Set(UInt32, Boolean)"));
            Assert.Null(operations["Set"].GetParameters("Set(Boolean)"));
        }

        [Fact]
        public void SymbolTableKeepsThreeScopes()
        {
            SymbolTable table = new SymbolTable();
            // "local" lives in the first Count scope and is lost at the pop. The second push of
            // "Count" reaches the same statics, so "calls" is found, while scope "Other" has its
            // own statics.
            table.PushProcedureScope("Count");
            table.AssignByPrefixedString("Global:total", 1);
            table.AssignByPrefixedString("ProcedureStatic:calls", 2);
            table.AssignByPrefixedString("local", 3);
            table.PopProcedureScope();
            table.PushProcedureScope("Count");

            object value;
            Assert.Equal(1, table.Get(ESymbolScope.Global, "total", ESymbolTypeConversion.None, null));
            Assert.True(table.ContainsByPrefixedString("ProcedureStatic:calls"));
            Assert.False(table.TryGetByPrefixedString(out value, "local", ESymbolTypeConversion.None, null));
            Assert.Throws<Intel.DAL.Services.Job.JobEngineErrorException>(() => table.GetByPrefixedString("CurrentProcedure:local", ESymbolTypeConversion.None, null));
            table.PushProcedureScope("Other");
            Assert.False(table.Contains(ESymbolScope.ProcedureStatic, "calls"));
        }
    }
}
