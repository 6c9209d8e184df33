/*
 * Adds per-instrument validation errors to the inherited parameter errors, and is the base for the
 * instrument details and prices responses.
 */
using PririVo.Tricks.Api.Domain.ResponseModels.Errors;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.ResponseModels
{
    public class InstrumentsBasicResponseModel : InvalidParametersResponseModel
    {
        public IEnumerable<InstrumentValidationError> InvalidInstruments { get; set; }
    }
}
