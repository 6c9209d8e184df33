/*
 * Parses an Order from its description text; null or empty text yields defaultValue, which is
 * Descending unless another value is given.
 */
using Mind.Tricks.Excel.Models.Requests;

namespace Mind.Tricks.Excel.Helpers
{
    internal static class OrderHelper
    {
        internal static Order GetOrder(string source, Order defaultValue = Order.Descending)
        {
            var isNotEmpty = !string.IsNullOrEmpty(source);
            return isNotEmpty ? EnumHelper.GetValueFromDescription<Order>(source) : defaultValue;
        }
    }
}
