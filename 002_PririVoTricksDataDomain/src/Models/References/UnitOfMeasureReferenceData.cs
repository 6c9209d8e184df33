namespace PririVo.Tricks.Data.Domain.Models.References
{
    /// <summary>
    /// Unit of measure whose rates to other units are listed by conversion id.
    /// </summary>
    public class UnitOfMeasureReferenceData : ConvertibleReferenceData
    {
        /// <summary>
        /// UOM's sign (e.g. kg, m)
        /// </summary>
        public virtual string Sign { get; set; }

    }
}
