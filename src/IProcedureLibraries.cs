namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// A device's procedures: global ones and named libraries of them.
    /// </summary>
    public interface IProcedureLibraries
    {
        IProcedure GetProcedure(string name);
        IProcedure GetProcedure(string name, string libraryName);
        bool TryGetProcedure(string name, ref IProcedure procedure);
        bool TryGetProcedure(string name, string libraryName, ref IProcedure procedure);
        string[] GetProcedureNames();
        string[] GetProcedureNames(string libraryName);
        string[] GetLibraryNames();
    }
}
