/*
 * Collects client-environment details as key/value pairs: the OS version with a 64-bit marker and
 * the Windows ReleaseId, the add-in version, the Excel version, the UI culture name and the
 * installed .NET Framework 4.x release. GetTelemetryData builds a fresh list on each call, and
 * AuthRequest extends it with its own form fields. GetTelemetryDataString renders the same pairs
 * as key=value lines. The registry lookups fall back to empty or not-detected text when keys are
 * missing.
 */
using ExcelDna.Integration;
using Microsoft.Win32;
using PririVo.Tricks.Data.Domain;
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;

namespace Mind.Tricks.Excel.Telemetry
{
  internal static class SystemInfo
  {
    internal static List<KeyValuePair<string, string>> GetTelemetryData()
    {
      return new List<KeyValuePair<string, string>>()
      {
        new KeyValuePair<string, string>(DomainConstants.Telemetry.OperatingSystemParameterName, GetSystemInfo()),
        new KeyValuePair<string, string>(DomainConstants.Telemetry.ClientVersionParameterName, GetExcelInfo()),
        new KeyValuePair<string, string>(DomainConstants.Telemetry.HostApplicationVersionParameterName, ExcelDnaUtil.ExcelVersion.ToString()),
        new KeyValuePair<string, string>(DomainConstants.Telemetry.LocaleParameterName, CultureInfo.CurrentUICulture.Name),
        new KeyValuePair<string, string>(DomainConstants.Telemetry.DotNetVersionParameterName, GetNetVersionFromRegistry())
      };
    }

    internal static string GetTelemetryDataString()
    {
      // For example, the pairs (a, 1) and (b, 2) give "a=1\nb=2". Values are not escaped.
      return string.Join("\n", GetTelemetryData().Select((v) => v.Key + "=" + v.Value));
    }


    private static string GetExcelInfo()
    {
      // In a 32-bit process the marker is empty, which leaves a trailing space after the version.
      return $"{CommonValues.About.ClientVersion} {(Environment.Is64BitProcess ? CommonValues.SystemInfoData.Version64Bit : string.Empty)}";
    }

    private static string GetSystemInfo()
    {
      // The result is the OS version string, a space, the marker if the OS is 64-bit, then ";
      // ReleaseId:" followed by the id, which is blank when the registry value is absent.
      return Environment.OSVersion.VersionString + " " + (Environment.Is64BitOperatingSystem ? CommonValues.SystemInfoData.Version64Bit : string.Empty) + $"; ReleaseId:{GetReleaseId()}";
    }

    private static string GetReleaseId()
    {
      using (RegistryKey localKey = Registry.LocalMachine)
      {
        using (RegistryKey subKey = localKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
        {
          // A missing key returns an empty string. A key with no string ReleaseId value yields
          // null, which also interpolates as nothing.
          if (subKey != null)
            return subKey.GetValue("ReleaseId") as string;
        }
      }

      return string.Empty;
    }

    private static string GetNetVersionFromRegistry()
    {
      // check .Net Version
      // https://msdn.microsoft.com/en-us/library/hh925568%28v=vs.110%29.aspx#net_b
      using (RegistryKey ndpKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32).OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
      {
        // The 32-bit registry view is read explicitly. If the key is missing, ndpKey is null,
        // GetValue is skipped, Convert.ToInt32(null) gives 0, and CheckFor45DotVersion returns
        // NoDetected.
        return $".Net Version: " + CheckFor45DotVersion(Convert.ToInt32(ndpKey?.GetValue("Release")));
      }
    }

    // Checking the version using >= will enable forward compatibility,
    // however you should always compile your code on newer versions of
    // the framework to ensure your app works the same.
    private static string CheckFor45DotVersion(int releaseKey)
    {
      // Thresholds are tested from newest to oldest and the first match wins; for example, a key
      // at or above Net462Release but below Net47Release returns Net462String. Reordering these
      // checks would label newer installs with an older name.
      if (releaseKey >= CommonValues.SystemInfoData.Net471Release)
      {
        return CommonValues.SystemInfoData.Net471String;
      }

      if (releaseKey >= CommonValues.SystemInfoData.Net47Release)
      {
        return CommonValues.SystemInfoData.Net47String;
      }

      if (releaseKey >= CommonValues.SystemInfoData.Net462Release)
      {
        return CommonValues.SystemInfoData.Net462String;
      }

      if (releaseKey >= CommonValues.SystemInfoData.Net461Release)
      {
        return CommonValues.SystemInfoData.Net461String;
      }

      if (releaseKey >= CommonValues.SystemInfoData.Net46Release)
      {
        return CommonValues.SystemInfoData.Net46String;
      }

      if (releaseKey >= CommonValues.SystemInfoData.Net452Release)
      {
        return CommonValues.SystemInfoData.Net452String;
      }

      if (releaseKey >= CommonValues.SystemInfoData.Net451Release)
      {
        return CommonValues.SystemInfoData.Net451String;
      }

      if (releaseKey >= CommonValues.SystemInfoData.Net45Release)
      {
        return CommonValues.SystemInfoData.Net45String;
      }
      // This line should never execute. A non-null release key should mean
      // that 4.5 or later is installed.
      return CommonValues.SystemInfoData.NoDetected;
    }
  }
}
