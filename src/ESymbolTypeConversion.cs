namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// Symbol Type Conversion Options
    /// </summary>
    public enum ESymbolTypeConversion
    {
        /// <summary>
        /// Do not perform any type conversion, and throw a DomainValueTypeException
        /// if the symbol in the table does not match the desired result type.
        /// </summary>
        None,

        /// <summary>
        /// Convert IStateNav to Bit [].
        /// </summary>
        IStateNav_To_BitData,
    }
}
