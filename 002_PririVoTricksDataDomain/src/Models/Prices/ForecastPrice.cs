/*
 * Low, mid and high forecast values for an optional date; protected setters mean only this class
 * or subclasses assign them.
 */
using System;

namespace PririVo.Tricks.Data.Domain.Models.Prices
{
    public class ForecastPrice
    {
        public virtual decimal Low { get; protected set; }
        public virtual decimal Mid { get; protected set; }
        public virtual decimal High { get; protected set; }
        public virtual DateTimeOffset? Date { get; protected set; }
    }
}
