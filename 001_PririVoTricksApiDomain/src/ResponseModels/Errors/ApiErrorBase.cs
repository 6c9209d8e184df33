namespace PririVo.Tricks.Api.Domain.ResponseModels.Errors
{
    /// <summary>
    /// Shared shape for every error entry, so clients can read Error and Message the same way.
    /// </summary>
    public abstract class ApiErrorBase
    {
        /// <summary>
        /// Type of validation failure
        /// </summary>
        public ValidationErrorType Error { get; set; }

        /// <summary>
        /// Human-readable representation of the error
        /// </summary>
        public string Message { get; set; }
    }
}
