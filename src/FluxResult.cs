using System;

namespace MIROLIX.Flux.Result
{
    /// <summary>
    /// The outcome of a data-access call: the source that produced it and, on failure, the
    /// exception that was caught. A result without an exception is a success.
    /// </summary>
    public class FluxResult
    {
        public FluxResult(string source)
        {
            Source = source;
        }

        public FluxResult(string source, Exception ex)
        {
            Source = source;
            Exception = ex;
        }

        public string Source { get; private set; }

        public Exception Exception { get; private set; }
    }
}
