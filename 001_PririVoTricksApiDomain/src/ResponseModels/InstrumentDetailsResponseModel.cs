/*
 * A response with instrument details, plus the inherited invalid-instrument and invalid-parameter
 * error lists.
 */
using PririVo.Tricks.Api.Domain.Instruments;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.ResponseModels
{
    public class InstrumentDetailsResponseModel: InstrumentsBasicResponseModel
    {
        public IEnumerable<ApiInstrument> Instruments { get; set; }
    }
}
