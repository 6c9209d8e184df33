/*
 * Keeps the refresh token encrypted with Windows DPAPI under the current user's scope, both in
 * memory and in the token file named by AuthenticationState. Storing encrypts the token's UTF-16
 * bytes and writes them to disk. Retrieving decrypts the cached bytes or, on first use, the bytes
 * read from the file. Invalidating deletes the file and drops the cache, so a later retrieve finds
 * nothing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using static Mind.Tricks.Excel.Telemetry.Logging;

namespace Mind.Tricks.Excel.Security
{
  public class FileTokenStore: ITokenStore
  {
    /// <summary>
    /// Cached ciphertext. Null means the token has not been loaded yet or has been invalidated,
    /// which makes RetrieveRefreshToken fall back to the file.
    /// </summary>
    private byte[] _encryptedRefreshToken;

    public void EncryptAndStoreRefreshToken(string unencryptedToken)
    {
      _encryptedRefreshToken = ProtectedData.Protect(Encoding.Unicode.GetBytes(unencryptedToken), null,
        DataProtectionScope.CurrentUser);
      StoreRefreshToken(_encryptedRefreshToken);
    }

    public string DecryptAndRetrieveRefreshToken()
    {
      return Encoding.Unicode.GetString(
        ProtectedData.Unprotect(RetrieveRefreshToken(), null, DataProtectionScope.CurrentUser));
    }

    public void InvalidateRefreshToken()
    {
      if (AuthenticationState.IsAuthenticated)
        File.Delete(AuthenticationState.TokenStoreFile);
      _encryptedRefreshToken = null;
    }

    private byte[] RetrieveRefreshToken()
    {
      // When neither the cache nor the file exists this returns null, and
      // DecryptAndRetrieveRefreshToken passes that null straight on to Unprotect.
      return _encryptedRefreshToken ?? (AuthenticationState.IsAuthenticated
               ? _encryptedRefreshToken = File.ReadAllBytes(AuthenticationState.TokenStoreFile)
               : null);
    }
    private void StoreRefreshToken(byte[] encryptedToken)
    {
      try
      {
        // The cache is set before any disk work, so the in-memory token stays usable in this
        // instance even if the directory creation or file write below fails and rethrows.
        _encryptedRefreshToken = encryptedToken;

        if (!Directory.Exists(AuthenticationState.TokenStoreDirectory))
        {
          try
          {
            Directory.CreateDirectory(AuthenticationState.TokenStoreDirectory);
            Logger.Info($"Created directory: {AuthenticationState.TokenStoreDirectory}");
          }
          catch (Exception directoryException)
          {
            Logger.Error(directoryException, $"Failed to create directory: {AuthenticationState.TokenStoreDirectory}");
            throw; // Re-throw after logging
          }
        }

        try
        {
          File.WriteAllBytes(AuthenticationState.TokenStoreFile, encryptedToken);
          Logger.Info($"Refresh token updated in {AuthenticationState.TokenStoreFile}");
        }
        catch (Exception writeException)
        {
          Logger.Error(writeException, $"Failed to write refresh token to file: {AuthenticationState.TokenStoreFile}");
          throw; // Re-throw after logging
        }
      }
      catch (Exception e)
      {
        Logger.Error(e, "An error occurred while storing the refresh token");
        throw; // Re-throw the exception after logging
      }
    }

  }
}
