namespace PririVo.Tricks.Api.Domain.RequestModels
{
    /// <summary>
    /// Base model where symbols are optional; Symbols may be null.
    /// </summary>
    public class SymbolsRequestModel
    {
        /// <summary>
        /// List of instrument symbols
        /// </summary>
        /// <example>MF1, MV1</example>
        public virtual string[] Symbols { get; set; }
    }
}
