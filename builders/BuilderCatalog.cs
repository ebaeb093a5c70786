/*
 * Scans each given folder for DLL files, loads each one that is a valid assembly image, and
 * records every interface that derives from IPluggableBuilder, except IPluggableBuilder itself, as
 * a BuilderInfo keyed by the interface's short name. Both Init overloads fill the same dictionary,
 * so repeated calls add to it, and a later interface with an already seen name replaces the
 * earlier entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Intel.DAL.Services.Job.Impl;

namespace Intel.DAL.Builders.Private.LogicalBuilders.Impl
{
    /// <summary>
    /// Catalog of the pluggable builder interfaces found in the assemblies of the builder folders.
    /// </summary>
    public class BuilderCatalog : IBuilderCatalog
    {
        /// <summary>
        /// Keyed by Type.Name without namespace, e.g. "IGpio"; PluggableBuilderFactory looks
        /// builders up by this key.
        /// </summary>
        readonly Dictionary<string, IBuilderInfo> _builderInfo = new Dictionary<string, IBuilderInfo>();

        public Dictionary<string, IBuilderInfo> BuilderInfo
        {
            get { return _builderInfo; }
        }

        public void Init(string builderAssemblyPath)
        {
            Init(new List<string>() { builderAssemblyPath });
        }

        public void Init(List<string> builderAssemblyPaths)
        {
            foreach (string folder in builderAssemblyPaths)
            {
                // A folder that does not exist makes Directory.GetFiles throw, which also ends the
                // scan of any later folders.
                foreach (string file in Directory.GetFiles(folder, "*.dll"))
                {
                    Assembly assembly;
                    // Files that are not managed assemblies throw BadImageFormatException and are
                    // skipped; other load failures propagate to the caller.
                    try
                    {
                        assembly = Assembly.LoadFrom(file);
                    }
                    catch (BadImageFormatException)
                    {
                        continue;
                    }
                    foreach (Type type in GetTypes(assembly))
                    {
                        // The null check is needed because GetTypes can return the partial array
                        // of a ReflectionTypeLoadException, which has null entries for types that
                        // failed to load.
                        if (type != null && type.IsInterface && type != typeof(IPluggableBuilder) && typeof(IPluggableBuilder).IsAssignableFrom(type))
                        {
                            _builderInfo[type.Name] = new BuilderInfo(type);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns all types of the assembly or, when some fail to load, the array from the
        /// exception, with null in place of each failed type.
        /// </summary>
        static Type[] GetTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                return ex.Types;
            }
        }
    }
}
