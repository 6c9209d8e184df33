/*
 * Cross-property check that an end date does not come before a start date held in another property
 * of the same object, which it reads by reflection through the ValidationContext.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Mind.Tricks.Excel.Functions.Validation
{
    internal class DateGreaterThenOtherValidationAttribute : ValidationAttribute
    {
        private readonly string _startDatePropertyName;

        /// <summary>Creates instance of <see cref="DateGreaterThenOtherValidationAttribute" /></summary>
        public DateGreaterThenOtherValidationAttribute(string startDatePropertyName)
        {
            _startDatePropertyName = startDatePropertyName;
            ErrorMessage = CommonValues.Messages.Errors.StartDateGreaterThanEndDate;
        }

        /// <inheritdoc />
        protected override ValidationResult IsValid(object endDateObject, ValidationContext validationContext)
        {
            object GetStartDateValue()
            {
                // Looks up the start property by name on the validated object's runtime type; if
                // there is no such property the result is null, and the check then passes.
                return validationContext.ObjectType.GetProperty(_startDatePropertyName)?.GetValue(validationContext.ObjectInstance);
            }

            // Values that are not DateTimeOffset are not checked here.
            if (!(endDateObject is DateTimeOffset endDate))
                return null;

            var startDateObject = GetStartDateValue();
            if (!(startDateObject is DateTimeOffset startDate))
                return null;

            // An unset (default) date on either side is not compared, so emptiness is left to
            // other validators.
            if (startDate == default || endDate == default)
                return null;

            // Equal dates pass; a start date one day after the end date fails.
            if (startDate <= endDate)
                return null;

            return new ValidationResult(ErrorMessage);
        }
    }
}
