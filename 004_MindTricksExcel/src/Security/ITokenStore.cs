namespace Mind.Tricks.Excel.Security
{
    /// <summary>
    /// The token store interface.
    /// </summary>
    public interface ITokenStore
    {
        /// <summary>
        /// Encrypts and stores the refresh token using the Windows Data Protection API.
        /// </summary>
        /// <param name="unencryptedToken">A valid refresh token, obtained for the current user.</param> 
        void EncryptAndStoreRefreshToken(string unencryptedToken);

        /// <summary>
        /// Decrypts and retrieves the refresh token using the Windows Data Protection API.
        /// </summary>
        /// <returns>A valid <see cref="System.String"/>.</returns>
        string DecryptAndRetrieveRefreshToken();

        /// <summary>
        /// Invalidates the refresh token.
        /// </summary>
        void InvalidateRefreshToken();
    }
}
