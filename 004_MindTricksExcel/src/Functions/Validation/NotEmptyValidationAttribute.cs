/*
 * Requires a string property to contain non-whitespace text, with an error message that names the
 * parameter.
 */
using System.ComponentModel.DataAnnotations;

namespace Mind.Tricks.Excel.Functions.Validation
{
    internal class NotEmptyValidationAttribute : ValidationAttribute
    {
        /// <summary>Creates instance of <see cref="NotEmptyValidationAttribute" /></summary>
        public NotEmptyValidationAttribute(string parameterName)
        {
            ErrorMessage = CommonValues.Messages.Errors.Parameter(parameterName);
        }

        /// <inheritdoc />
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Null, non-string values and blank or whitespace-only text all fail; text with
            // surrounding spaces passes as it is, without trimming.
            if (!(value is string str) || string.IsNullOrWhiteSpace(str))
                return new ValidationResult(ErrorMessage);
            return null;
        }
    }
}
