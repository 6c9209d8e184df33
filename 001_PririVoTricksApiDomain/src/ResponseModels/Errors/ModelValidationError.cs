namespace PririVo.Tricks.Api.Domain.ResponseModels.Errors
{
    /// <summary>
    /// Error tied to a request parameter rather than to one item.
    /// </summary>
    public class ModelValidationError : ApiErrorBase
    {
        /// <summary>
        /// Parameter that the validation failure is related to
        /// </summary>
        public string Parameter { get; set; }
    }
}
