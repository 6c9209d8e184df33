/*
 * Rejects a DateTimeOffset parameter that the IsExcelDateValid extension does not accept, with an
 * error message that names the parameter.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Mind.Tricks.Excel.Extensions;

namespace Mind.Tricks.Excel.Functions.Validation
{
    internal class DateInRangeValidationAttribute : ValidationAttribute
    {
        /// <summary>Creates instance of <see cref="DateInRangeValidationAttribute" /></summary>
        public DateInRangeValidationAttribute(string parameter)
        {
            ErrorMessage = CommonValues.Messages.Errors.Parameter(parameter);
        }

        /// <inheritdoc />
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Non-date values and default dates pass here, so a missing date is left to
            // NotEmptyDateValidation, which PriceRequestParameters.Date also carries.
            if (!(value is DateTimeOffset date))
                return null;

            if (date == default)
                return null;

            if (date.IsExcelDateValid())
                return null;

            return new ValidationResult(ErrorMessage);
        }
    }
}
