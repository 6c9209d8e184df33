namespace PririVo.Tricks.Data.Domain.Models.Conversions
{
    /// <summary>
    /// Identifies available currency conversion (e.g USD/RUB or RUB/USD). Being a struct, an
    /// unset value has both codes null rather than being a null reference.
    /// </summary>
    public struct AvailableCurrencyConversion
    {
        public string SourceCurrencyCode { get; set; }
        public string TargetCurrencyCode { get; set; }
    }
}
