using System.Collections.Generic;

namespace Intel.DAL.Services.Job.Impl
{
    public interface IBuilderCatalog
    {
        /// <summary>
        /// Builder info keyed by builder name; it is filled by Init, so read it only after one of
        /// the Init overloads has run.
        /// </summary>
        Dictionary<string, IBuilderInfo> BuilderInfo
        {
            get;
        }


        /// <summary>
        /// Initializes the builder catalog by loading all of the 
        /// assemblies in the builder assembly path.
        /// </summary>
        /// <param name="builderAssemblyPaths">List of directory paths to search for IPluggableBuilder assemblies.</param>
        void Init(List<string> builderAssemblyPaths);
        
        /// <summary>
        /// Single-directory form of Init, for when only one builder assembly path is searched.
        /// </summary>
        void Init(string builderAssemblyPath);
    }
}
