/*
 * Parses a Direction from text and flips between its two values.
 */
using Mind.Tricks.Excel.Models.Requests;
using System;

namespace Mind.Tricks.Excel.Helpers
{
    internal static class DirectionHelper
    {
        internal static Direction GetDirection(string source, Direction defaultValue = Direction.Vertical)
        {
            // Null or empty input yields defaultValue; other text goes through EnumHelper's
            // description lookup, which returns the enum's zero value when nothing matches.
            return string.IsNullOrEmpty(source) ? defaultValue : EnumHelper.GetValueFromDescription<Direction>(source);
        }

        internal static Direction Toggle(this Direction direction)
        {
            switch (direction)
            {
                case Direction.Horizontal:
                    return Direction.Vertical;
                case Direction.Vertical:
                    return Direction.Horizontal;
                default:
                    throw new ArgumentException("Direction");
            }
        }
    }
}
