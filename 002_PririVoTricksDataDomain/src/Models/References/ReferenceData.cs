/*
 * Abstract base for reference entries: string Id, description and Uri, all virtual for overriding.
 */
using System;

namespace PririVo.Tricks.Data.Domain.Models.References
{
    public abstract class ReferenceData
    {
        public virtual string Id { get; set; }
        public virtual string Description { get; set; }
        public virtual Uri Uri { get; set; }
    }
}
