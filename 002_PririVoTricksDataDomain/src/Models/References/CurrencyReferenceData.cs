namespace PririVo.Tricks.Data.Domain.Models.References
{
    /// <summary>
    /// Describes currency
    /// </summary>
    public class CurrencyReferenceData : ConvertibleReferenceData
    {
        /// <summary>
        /// Currency sign ($)
        /// </summary>
        public virtual string Sign { get; set; }
    }
}
