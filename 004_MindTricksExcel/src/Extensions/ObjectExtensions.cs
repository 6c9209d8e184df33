/*
 * Reads a named public property from any object for display, returning error messages for
 * deprecated or unknown names.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Mind.Tricks.Excel.Extensions
{
    internal static class ObjectExtensions
    {
        private const BindingFlags PropertyBindingFlags = BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.Public;

        private static readonly Dictionary<string, string> _deprecatedFields = new()
        {
            { "AppraisalPrice", "PreliminaryPrice" }
        };

        internal static object GetPropertyValue(this object anObject,
                                                string fieldName)
        {
            // Special case - deprecated fields
            if (_deprecatedFields.TryGetValue(fieldName, out var nameToUse))
            {
                // Checked before the object is examined, so even a null object returns this
                // message.
                return CommonValues.Messages.Errors.FieldDeprecated(fieldName, nameToUse);
            }

            // Lookup ignores case; a null object leaves propertyInfo null and yields the field
            // error.
            var propertyInfo = anObject?.GetType().GetProperty(fieldName, PropertyBindingFlags);

            if (propertyInfo == null)
            {
                return CommonValues.Messages.Errors.Field(fieldName);
            }

            var value = propertyInfo.GetValue(anObject);

            // DateTimeOffset becomes its clock time without offset, and null becomes an empty
            // string.
            return value switch
            {
                DateTimeOffset dto => dto.DateTime,
                null => string.Empty,
                _ => value
            };
        }
    }
}
