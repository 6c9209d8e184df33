using System.ComponentModel.DataAnnotations;

namespace PririVo.Tricks.Api.Domain.RequestModels
{
    /// <summary>
    /// Overrides Symbols to add Required and MinLength(1), so a missing or empty array fails
    /// validation.
    /// </summary>
    public class SymbolsRequiredRequestModel : SymbolsRequestModel
    {
        /// <summary>
        /// List of instrument symbols
        /// </summary>
        /// <example>MF1, MV1</example>
        [Required]
        [MinLength(1)]
        public override string[] Symbols { get; set; }
    }
}
