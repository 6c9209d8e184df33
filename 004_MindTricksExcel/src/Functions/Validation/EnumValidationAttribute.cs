/*
 * Rejects a property whose value is not a declared member of the given enum type, with an error
 * message that names the parameter.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace Mind.Tricks.Excel.Functions.Validation
{
    internal class EnumValidationAttribute : ValidationAttribute
    {
        private readonly Type _enumType;

        /// <summary>Creates instance of <see cref="EnumValidationAttribute" /></summary>
        public EnumValidationAttribute(Type enumType, string parameter)
        {
            _enumType = enumType;
            ErrorMessage = CommonValues.Messages.Errors.Parameter(parameter);
        }

        /// <inheritdoc />
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // Enum.IsDefined accepts values of the enum type or its underlying type, so an integer
            // cast to the enum that matches no declared member fails; a null value makes it throw.
            if (Enum.IsDefined(_enumType, value))
                return null;
            return new ValidationResult(ErrorMessage);
        }
    }
}
