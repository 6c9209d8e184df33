/*
 * Defines sort order values, each mapped to a parameter string through its Description attribute;
 * default(Order) is 0 and matches neither member.
 */
namespace Mind.Tricks.Excel.Models.Requests
{
    using System.ComponentModel;

    internal enum Order
    {
        [Description(CommonValues.ParameterValues.AscendingOrder)]
        Ascending = 1,

        [Description(CommonValues.ParameterValues.DescendingOrder)]
        Descending = 2
    }
}
