/*
 * A validation error tied to one instrument, identified by Symbol.
 */
namespace PririVo.Tricks.Api.Domain.ResponseModels.Errors
{
    public class InstrumentValidationError : ApiErrorBase
    {
        public string Symbol { get; set; }
    }
}
