using PririVo.Tricks.Api.Domain.ResponseModels.Errors;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.ResponseModels
{
    /// <summary>
    /// Invalid parameters model for response models
    /// </summary>
    public class InvalidParametersResponseModel
    {
        /// <summary>
        /// Parameter validation errors, if any
        /// </summary>
        public IEnumerable<ModelValidationError> InvalidParameters { get; set; }
    }
}
