/*
 * Commodity reference entry; inherits Id, Description and Uri unchanged.
 */
namespace PririVo.Tricks.Data.Domain.Models.References
{
    public class CommodityReferenceData : ReferenceData
    {
        
    }
}
