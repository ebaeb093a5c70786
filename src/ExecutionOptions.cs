namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// Options of one job submission.
    /// </summary>
    public class ExecutionOptions
    {
        public bool PriorityExecute { get; set; }

        public ExecutionOptions Copy()
        {
            return (ExecutionOptions)MemberwiseClone();
        }
    }
}
