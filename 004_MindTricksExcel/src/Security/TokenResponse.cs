using Newtonsoft.Json;

namespace Mind.Tricks.Excel.Security
{
    /// <summary>
    /// Token endpoint response as defined within https://tools.ietf.org/html/rfc6749#section-4.1.4
    /// </summary>
    public class TokenResponse
    {
        /// <summary>
        /// Gets or sets the access token as base64 encoded.
        /// </summary>
        /// <value>
        /// The access token.
        /// </value>
        [JsonProperty(PropertyName = "access_token")]
        public object AccessToken { get; set; }

        /// <summary>
        /// Gets or sets the identity token as base64 encoded.
        /// </summary>
        /// <value>
        /// The identity token.
        /// </value>
        [JsonProperty(PropertyName = "id_token")]
        public object IdToken { get; set; }

        /// <summary>
        /// Gets or sets the type of the token.
        /// </summary>
        /// <value>
        /// The type of the token.
        /// </value>
        [JsonProperty(PropertyName = "token_type")]
        public object TokenType { get; set; }

        /// <summary>
        /// Gets or sets the lifetime of the token.
        /// </summary>
        /// <value>
        /// The expires (in seconds).
        /// </value>
        [JsonProperty(PropertyName = "expires_in")]
        public double Expires { get; set; }

        /// <summary>
        /// Stored through the token store by RefreshTokenAuthenticator.UpdateTokens.
        /// </summary>
        [JsonProperty(PropertyName = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Gets or sets the error message encountered in the request.
        /// </summary>
        /// <value>
        /// The error message encountered in the request.
        /// </value>
        [JsonProperty(PropertyName = "error")]
        public string ErrorMessage { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is successful.
        /// Instance is successful when <see cref="ErrorMessage" /> is <c>null</c> or an empty string.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is successful; otherwise, <c>false</c>.
        /// </value>
        [JsonIgnore]
        public bool IsSuccessful => string.IsNullOrEmpty(ErrorMessage);
    }
}
