/*
 * Shared constants: a fixed date, a suffix for naming a metadata store, and telemetry parameter
 * names. DefaultDate is parsed from a UTC string and passed through ToUniversalTime, so its offset
 * is zero whatever the machine's time zone.
 */
using System;

namespace PririVo.Tricks.Data.Domain
{
    public static class DomainConstants
    {
        /// <summary>
        /// Date used for tests
        /// </summary>
        public static DateTimeOffset DefaultDate = new DateTimeOffset(DateTime.Parse("1988-09-06T05:30:01Z").ToUniversalTime());

        /// <summary>
        /// String designating Metadata store
        /// </summary>
        public static string MetadataStorePostfix = ".metadata";

        /// <summary>
        /// These keys are lowercase snake_case; being const, they are compiled into callers, so
        /// changing one needs every using assembly rebuilt.
        /// </summary>
        public static class Telemetry
        {
            public const string ClientVersionParameterName = "client_version";
            public const string HostApplicationVersionParameterName = "host_app_version";
            public const string OperatingSystemParameterName = "operating_system";
            public const string LocaleParameterName = "locale";
            public const string DotNetVersionParameterName = "dotnet_version";
            public const string GeolocationParameterName = "geolocation";
        }
    }
}
