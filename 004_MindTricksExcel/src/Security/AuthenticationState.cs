/*
 * Holds the path of the add-in's folder under the user's roaming application data and the path of
 * the refresh-token file inside it. A user counts as signed in whenever that file exists; its
 * contents are not checked.
 */
using System;
using System.IO;

namespace Mind.Tricks.Excel.Security
{
  public static class AuthenticationState
  {
    public static readonly string TokenStoreDirectory = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CommonValues.ExcelAddinVendor,
      CommonValues.ExcelAddinName);

    public static readonly string TokenStoreFile = Path.Combine(
      Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), CommonValues.ExcelAddinVendor,
      CommonValues.ExcelAddinName, CommonValues.TokenFileName);

    public static bool IsAuthenticated => File.Exists(TokenStoreFile);
  }
}
