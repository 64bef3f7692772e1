namespace Ixdalin.Intrusion.Domain.Common {
    using System;
    using System.Net;

    /// <summary>
    /// The outcome of an operation: a status code and, on failure, the exception that caused it.
    /// </summary>
    public class OperationResult {
        private OperationResult(HttpStatusCode statusCode, Exception exception) {
            this.StatusCode = statusCode;
            this.Exception = exception;
        }

        public static OperationResult SuccessResult { get; } = new OperationResult(HttpStatusCode.OK, null);

        public HttpStatusCode StatusCode { get; }

        public Exception Exception { get; }

        public static OperationResult FailureResult(HttpStatusCode statusCode, Exception exception) {
            return new OperationResult(statusCode, exception);
        }
    }
}
