/*
 * Low and high values of one forward-curve point, identified by forward code and month.
 */
namespace PririVo.Tricks.Data.Domain.Models.Prices
{
    public interface IForwardCurvePrice
    {
        string ForwardCode { get; }
        decimal Low { get; }
        decimal High { get; }
        string ForwardMonth { get; }

        string ContractMonthCode { get; }
    }
}
