namespace Mind.Tricks.Excel.Models.Requests
{
    using System.ComponentModel;

    /// <summary>
    /// Date ordering of returned data; the Description text is the short code for each value.
    /// </summary>
    internal enum Order
    {
        [Description("a")]
        Ascending = 1,

        [Description("d")]
        Descending = 2
    }
}
