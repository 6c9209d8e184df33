/*
 * Validation error kinds, numbered 0 to 3, with NotFound as the default value.
 */
namespace PririVo.Tricks.Api.Domain.ResponseModels.Errors
{
    public enum ValidationErrorType
    {
        NotFound,
        Missing,
        Invalid,
        Forbidden
    }
}
