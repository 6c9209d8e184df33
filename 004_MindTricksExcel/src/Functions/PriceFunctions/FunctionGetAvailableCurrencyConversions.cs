/*
 * Currency variant of the available-conversions Excel function: it reuses ConversionFunctionBase
 * with the currency parameters and CurrencyReferenceData, and adds only its function name and the
 * instrument field that identifies the conversion source.
 */
using PririVo.Tricks.Data.Domain.Models.References;
using ApiInstrument = PririVo.Tricks.Api.Domain.Instruments.ApiInstrument;
using Mind.Tricks.Excel.DataStreaming;

namespace Mind.Tricks.Excel.Functions.PriceFunctions
{
    internal class FunctionGetAvailableCurrencyConversions : ConversionFunctionBase<AvailableCurrencyConversionsParameters, CurrencyReferenceData>
    {
        protected override string FunctionName { get; } = CommonValues.Functions.GetAvailableCurrencyConversionsName;

        /// <inheritdoc />
        public FunctionGetAvailableCurrencyConversions(ApiCache apiCache, ApiRequestQueue requestQueue) : base(apiCache, requestQueue)
        {
        }

        protected override string GetConversionSourceId(ApiInstrument apiInstrument)
        {
            // The source id handed to the base class is the instrument's CurrencyId.
            return apiInstrument.CurrencyId;
        }
    }
}
