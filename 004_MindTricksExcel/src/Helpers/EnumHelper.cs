/*
 * Converts text to enum values either by Description attribute or field name, or by Enum.TryParse,
 * with different fallbacks for missing and unmatched input.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace Mind.Tricks.Excel.Helpers
{
    internal static class EnumHelper
    {
        public static T GetValueFromDescription<T>(string description) where T : Enum
        {
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new InvalidOperationException();
            }
            // Fields are checked in reflection order and the first match wins: fields with a
            // Description compare case-insensitively against it, the others need an exact name
            // match; no match returns default(T).
            foreach (var field in type.GetFields())
            {
                if (Attribute.GetCustomAttribute(field,
                    typeof(DescriptionAttribute)) is DescriptionAttribute attribute)
                {
                    if (attribute.Description.Equals(description, StringComparison.InvariantCultureIgnoreCase))
                    {
                        return (T)field.GetValue(null);
                    }
                }
                else
                {
                    if (field.Name == description)
                    {
                        return (T)field.GetValue(null);
                    }
                }
            }
            return default(T);
        }

        public static T FromString<T>(string input, T defaultValue) where T : struct, Enum
        {
            if (string.IsNullOrEmpty(input))
                return defaultValue;

            // Unparsable text returns default(T), not defaultValue; e.g. FromString("bad", X)
            // gives the zero member.
            if (!Enum.TryParse(input, out T result))
                return default(T);

            return result;
        }
    }
}
