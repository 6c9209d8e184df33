/*
 * A response with reference data grouped by type, errors for invalid reference types, and the
 * inherited invalid-parameter errors.
 */
using PririVo.Tricks.Api.Domain.References;
using PririVo.Tricks.Api.Domain.ResponseModels.Errors;
using System.Collections.Generic;

namespace PririVo.Tricks.Api.Domain.ResponseModels
{
    public class ReferencesResponseModel : InvalidParametersResponseModel
    {
        public IEnumerable<ReferenceValidationError> InvalidReferences { get; set; }

        public IEnumerable<ApiReferenceData> References { get; set; }
    }
}
