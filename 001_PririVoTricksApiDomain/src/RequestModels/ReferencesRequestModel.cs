/*
 * Required fails validation for a null Types array, but an empty array passes because no
 * MinLength(1) is set.
 */
using PririVo.Tricks.Api.Domain.References;
using System.ComponentModel.DataAnnotations;

namespace PririVo.Tricks.Api.Domain.RequestModels
{
    public class ReferencesRequestModel
    {
        [Required]
        public virtual ApiReferenceDataType[] Types { get; set; }
    }
}
