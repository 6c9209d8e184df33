/*
 * A validation error for a reference data type, given as a string in Type.
 */
namespace PririVo.Tricks.Api.Domain.ResponseModels.Errors
{
    public class ReferenceValidationError : ApiErrorBase
    {
        public string Type { get; set; }
    }
}
