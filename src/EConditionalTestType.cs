namespace Intel.DAL.Services.Job.Impl
{
    /// <summary>
    /// The following operations are possible...
    /// EQ:     operate on pairs, check for equality
    /// NE:     operate on pairs, check for inequality
    /// GT:     operate on pairs, check whether the first is strictly greater than the second
    /// LT:     operate on pairs, check whether the first is strictly less than the second
    /// GTE:    operate on pairs, check whether the first is greater than or equal to the second
    /// LTE:    operate on pairs, check whether the first is less than or equal to the second    
    /// </summary>
    public enum EConditionalTestType
    {
        /// <summary>
        /// Bit pairs are compared for EQuality.
        /// </summary>
        EQ,
        
        /// <summary>
        /// Bit pairs are compared for Not Equal (i.e. any bit pair expresses difference).
        /// </summary>
        NE,
        
        /// <summary>
        /// Bit pairs are compared for Greater Than.
        /// </summary>
        GT,
        
        /// <summary>
        /// Bit pairs are compared for Less Than.
        /// </summary>
        LT,
        
        /// <summary>
        /// Bit pairs are compared for Greater Than or Equal.
        /// </summary>
        GTE,
        
        /// <summary>
        /// Bit pairs are compared for Less Than or Equal.
        /// </summary>
        LTE,
    }
}
