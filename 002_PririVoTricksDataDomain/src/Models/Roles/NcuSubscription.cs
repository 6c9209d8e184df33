/*
 * Holds a publication subscription's status and the start and expiry moments bounding it.
 */
using System;

namespace PririVo.Tricks.Data.Domain.Models.Roles
{
    public class NcuSubscription
    {
        public string Publication { get; set; }
        public string Status { get; set; }
        public DateTimeOffset ExpiresOn { get; set; }
        public DateTimeOffset StartsOn { get; set; }
    }
}
