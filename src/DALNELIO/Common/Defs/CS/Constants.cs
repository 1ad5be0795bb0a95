/*
 * Fixed version strings, major and minor numbers and a build number for two installers, kept as
 * compile-time constants so other code can use them in constant expressions.
 */
using System;

namespace DALNELIO.Common.Defs.CS
{
    public static class Constants
    {
        // Version build number for registry entries.
        public const string K3000_VersionRegistryCode = "1400";

        // K1000 Installer Versions
        public const string K1000_PRODUCT_VERSION = "14.17";
        public const int K1000_MajorVersion = 14;
        public const int K1000_MinorVersion = 17;
        public const string K1000_PRODUCT_VERSION_FOR_REGISTRATION = "14.0";

        // K3000 Installer Versions
        public const string K3000_PRODUCT_VERSION = "22.11";
        /// <summary>
        /// UserAgentHelper formats these two values with the minor padded to two digits, so 22 and
        /// 11 give "22.11".
        /// </summary>
        public const int K3000_MajorVersion = 22;
        public const int K3000_MinorVersion = 11;
        public const string K3000_PRODUCT_VERSION_FOR_REGISTRATION = "22.0";

        public const string WELNEMEX_BUILD_NUMBER = "628";
    }
}
