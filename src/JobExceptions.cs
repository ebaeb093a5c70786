using System;

namespace Intel.DAL.Services.Job
{
    /// <summary>
    /// The service could not do what was asked.
    /// </summary>
    public class JobServiceException : Exception
    {
        public JobServiceException(string message) : base(message) { }
    }

    /// <summary>
    /// The job engine is missing, failed to start or cannot act.
    /// </summary>
    public class JobEngineErrorException : Exception
    {
        public JobEngineErrorException(string message) : base(message) { }
    }

    /// <summary>
    /// A job or procedure was changed after it became read-only.
    /// </summary>
    public class JobReadOnlyException : Exception
    {
        public JobReadOnlyException(string message) : base(message) { }
    }

    /// <summary>
    /// A job element is not valid.
    /// </summary>
    public class JobInvalidException : Exception
    {
        public JobInvalidException(string message) : base(message) { }
    }

    /// <summary>
    /// A parameter is not in a formal parameter list.
    /// </summary>
    public class ParameterNotValidException : Exception
    {
        public ParameterNotValidException(string message) : base(message) { }
    }

    /// <summary>
    /// Call arguments do not fit the formal parameters.
    /// </summary>
    public class InvalidArgumentException : Exception
    {
        public InvalidArgumentException(string message) : base(message) { }
    }

    /// <summary>
    /// A job walk was aborted.
    /// </summary>
    public class BuilderOperationAbortedException : Exception
    {
        public BuilderOperationAbortedException(string message) : base(message) { }
    }
}
