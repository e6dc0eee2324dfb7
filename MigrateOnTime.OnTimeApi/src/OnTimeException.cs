namespace MigrateOnTime.OnTimeApi
{
    using System;

    /// <summary>
    /// A call the service refused; Error holds the failed response's body read as T.
    /// </summary>
    public class OnTimeException<T> : Exception
    {
        public T Error { get; private set; }

        public OnTimeException(string message, T error, Exception innerException)
            : base(message, innerException)
        {
            Error = error;
        }
    }
}
