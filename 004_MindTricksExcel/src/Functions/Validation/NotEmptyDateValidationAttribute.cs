/*
 * Requires a date parameter to be set; the error message always names the Date parameter, whatever
 * property carries the attribute.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Mind.Tricks.Excel.Extensions;

namespace Mind.Tricks.Excel.Functions.Validation
{
    internal class NotEmptyDateValidationAttribute : ValidationAttribute
    {
        /// <summary>Creates instance of <see cref="NotEmptyDateValidationAttribute" /></summary>
        public NotEmptyDateValidationAttribute()
        {
            ErrorMessage = CommonValues.Messages.Errors.Parameter(CommonValues.Parameters.DateName);
        }

        /// <inheritdoc />
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Values that are not DateTimeOffset pass without being checked.
            if (!(value is DateTimeOffset date))
                return null;

            // A date passes only when it is neither the default value nor a value that
            // IsExcelDateEmpty treats as an empty Excel date.
            if (date != default && !date.IsExcelDateEmpty())
                return null;

            return new ValidationResult(ErrorMessage);
        }
    }
}
