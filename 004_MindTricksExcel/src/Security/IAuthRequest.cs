namespace Mind.Tricks.Excel.Security
{
    using System.Collections.Generic;

    /// <summary>
    /// The authentication request interface.
    /// </summary>
    public interface IAuthRequest
    {
        /// <summary>
        /// Authenticates using the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="values">The values.</param>
        /// <returns>A <see cref="TokenResponse"/> object.</returns>
        TokenResponse Authenticate(string uri, IEnumerable<KeyValuePair<string, string>> values);
    }
}
