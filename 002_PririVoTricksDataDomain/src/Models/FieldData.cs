/*
 * Carries only a field name; no other data is held.
 */
namespace PririVo.Tricks.Data.Domain.Models
{
    public class FieldData
    {
        public string Name { get; set; }
    }
}
