// Stand-in for a node's procedure libraries, which the host hands in: procedures kept in memory.
using System.Collections.Generic;
using System.Linq;
using Intel.DAL.Services.Job;

namespace Intel.DAL.Services.Job.Example
{
    /// <summary>
    /// A device's global procedures and its named libraries of procedures.
    /// </summary>
    public class ProcedureLibraries : IProcedureLibraries
    {
        /// <summary>
        /// Outer key is the library name, with the empty string holding the global procedures;
        /// inner key is the procedure name.
        /// </summary>
        readonly Dictionary<string, Dictionary<string, IProcedure>> _libraries = new Dictionary<string, Dictionary<string, IProcedure>>();

        /// <summary>
        /// Adds a procedure to the named library; a null or empty name makes it global.
        /// </summary>
        public void AddProcedure(string libraryName, IProcedure procedure)
        {
            // Mapping null to empty makes AddProcedure(null, p) and AddProcedure("", p) both
            // global, where GetProcedure(name) finds them.
            string key = libraryName ?? string.Empty;
            if (!_libraries.ContainsKey(key))
            {
                _libraries[key] = new Dictionary<string, IProcedure>();
            }
            // A procedure with the same Name replaces the earlier one in that library.
            _libraries[key][procedure.Name] = procedure;
        }

        public IProcedure GetProcedure(string name)
        {
            return GetProcedure(name, string.Empty);
        }

        public IProcedure GetProcedure(string name, string libraryName)
        {
            IProcedure procedure = null;
            // A missing library and a missing procedure both end in the same KeyNotFoundException.
            if (!TryGetProcedure(name, libraryName, ref procedure))
            {
                throw new KeyNotFoundException(string.Format("No procedure \"{0}\" in library \"{1}\".", name, libraryName));
            }
            return procedure;
        }

        public bool TryGetProcedure(string name, ref IProcedure procedure)
        {
            return TryGetProcedure(name, string.Empty, ref procedure);
        }

        public bool TryGetProcedure(string name, string libraryName, ref IProcedure procedure)
        {
            Dictionary<string, IProcedure> library;
            // A null libraryName makes Dictionary.TryGetValue throw ArgumentNullException; when
            // the library is missing, procedure keeps its old value, and when only the name is
            // missing it is set to null.
            return _libraries.TryGetValue(libraryName, out library) && library.TryGetValue(name, out procedure);
        }

        public string[] GetProcedureNames()
        {
            return GetProcedureNames(string.Empty);
        }

        public string[] GetProcedureNames(string libraryName)
        {
            Dictionary<string, IProcedure> library;
            // An unknown library gives an empty array rather than an exception.
            return _libraries.TryGetValue(libraryName, out library) ? library.Keys.ToArray() : new string[0];
        }

        public string[] GetLibraryNames()
        {
            // Leaves out the empty-named global group, so only named libraries are listed.
            return _libraries.Keys.Where(name => name.Length > 0).ToArray();
        }
    }
}
