namespace PririVo.Tricks.Api.Domain.RequestModels
{
    /// <summary>
    /// A null or empty Fields array means every price field is returned.
    /// </summary>
    public class FieldsRequestModel
    {
        /// <summary>
        /// Price fields to return
        /// </summary>
        /// <remarks>
        /// Specify one or more of the following comma-separated values:
        /// - high
        /// - mid
        /// - low
        ///
        /// This property is optional and if not specified, all fields will be
        /// returned in the response.
        /// </remarks>
        public virtual string[] Fields { get; set; }
    }
}
