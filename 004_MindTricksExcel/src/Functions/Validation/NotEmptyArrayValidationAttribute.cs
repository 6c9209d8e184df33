/*
 * Requires a string-array property to hold at least one element, with an error message that names
 * the parameter.
 */
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace Mind.Tricks.Excel.Functions.Validation
{
    internal class NotEmptyArrayValidationAttribute : ValidationAttribute
    {
        /// <summary>Creates instance of <see cref="NotEmptyArrayValidationAttribute" /></summary>
        public NotEmptyArrayValidationAttribute(string parameterName)
        {
            ErrorMessage = CommonValues.Messages.Errors.Parameter(parameterName);
        }

        /// <inheritdoc />
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null, a value of any other type and a zero-length array all fail; an array of blank
            // strings still passes, because only the element count is checked.
            if (!(value is string[] values) || values == null || !values.Any())
                return new ValidationResult(ErrorMessage);

            return null;
        }
    }
}
