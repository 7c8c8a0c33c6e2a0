using System;

namespace PelveRix
{
    /// <summary>
    /// An error that stops the job at hand, thrown and caught across the agent's parts.
    /// </summary>
    public class CriticalException : Exception
    {
        public CriticalException(string message) : base(message) { }

        public CriticalException(string message, Exception innerException) : base(message, innerException) { }
    }
}
