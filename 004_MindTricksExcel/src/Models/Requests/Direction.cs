/*
 * Defines direction values, each mapped to a parameter string through its Description attribute;
 * numbering starts at 1, so default(Direction) is 0 and matches no member.
 */
namespace Mind.Tricks.Excel.Models.Requests
{
    using System.ComponentModel;

    internal enum Direction
    {
        [Description(CommonValues.ParameterValues.HorizontalDirection)]
        Horizontal = 1,

        [Description(CommonValues.ParameterValues.VerticalDirection)]
        Vertical = 2
    }
}
