/*
 * A response with prices for each instrument, a rollover calendar and a price calculation type
 * name, plus the inherited validation error lists.
 */
using PririVo.Tricks.Api.Domain.Prices;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.ResponseModels
{
    public class InstrumentPricesResponseModel : InstrumentsBasicResponseModel
    {
        public IEnumerable<ApiInstrumentPrices> Instruments { get; set; }

        public RolloverCalendar Calendar { get; set; }

        public string PriceCalculationType { get; set; }
    }
}
