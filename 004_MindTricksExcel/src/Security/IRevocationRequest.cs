namespace Mind.Tricks.Excel.Security
{
    using System.Collections.Generic;

    /// <summary>
    /// Revocation request interface.
    /// </summary>
    public interface IRevocationRequest
    {
        /// <summary>
        /// Revokes the refresh token using the specified URI.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="values">The values.</param>
        void Revoke(string uri, IEnumerable<KeyValuePair<string, string>> values);
    }
}
