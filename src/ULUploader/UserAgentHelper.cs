/*
 * Builds a pipe-separated user agent string for uploads from three parts: the Windows version read
 * from the registry, whether the OS is 64-bit, and the K3000 version constants. The registry's
 * major and minor numbers are mapped to short OS labels. When the newer numeric values are
 * missing, the code falls back to the older dotted CurrentVersion string.
 */
namespace ULUploader
{
	using DALNELIO.Common.Defs.CS;
	using System;
	
	public static class UserAgentHelper
	{
		static string OS_STRING_UNKNOWN = "Unknown OS";
		static string OS_STRING_98 = "Win98";
		static string OS_STRING_ME = "WinME";
		static string OS_STRING_NT = "WinNT";
		static string OS_STRING_2K = "Win2k";
		static string OS_STRING_XP = "WinXP";
		static string OS_STRING_VISTA = "WinVista";
        static string OS_STRING_7 = "Win7";
		static string OS_STRING_8 = "Win8";
		static string OS_STRING_8_1 = "Win8.1";
		static string OS_STRING_10 = "Win10";

		/// <summary>
		/// Generate OSTelsaviaIdentifier based on OS major and minor field
		/// http://msdn.microsoft.com/en-us/library/windows/desktop/ms724833(v=vs.85).aspx
		/// if no match found produce Unknown OS string.
		/// </summary>
		private static string GenerateTelsaviaOSIdentifier(int major, int minor)
		{
			// Both 6.4 and any 10.x map to Win10, and unlisted majors give "Unknown OS".
			switch (major)
			{
				case 3:
					return OS_STRING_NT; // WinNT
				case 4:
					switch (minor)
					{
						case 0:
							return OS_STRING_NT; // WinNT
						case 10:
							return OS_STRING_98; // Win98
						default:
							// Major 4 with a minor other than 0 or 10, such as 90, gives WinME.
							return OS_STRING_ME; // WinMe
					}
				case 5:
					switch (minor)
					{
						case 0:
							return OS_STRING_2K;
						default:
							// Any 5.x other than 5.0, such as 5.1 or 5.2, gives WinXP.
							return OS_STRING_XP; // WinXP
					}
				case 6:
					switch (minor)
					{
						case 0:
							return OS_STRING_VISTA; // WinVista
						case 1:
							return OS_STRING_7; // Win7
						case 2:
							return OS_STRING_8; // Win8
						case 3:
							return OS_STRING_8_1; // Win8.1
						case 4:
							return OS_STRING_10; // Win10
						default:
							return OS_STRING_UNKNOWN; // Unknown
					}
				case 10:
					return OS_STRING_10; // Win10
				default:
					return OS_STRING_UNKNOWN; // Unknown
			}
		}

		/// <summary>
		/// To get the operating sysyem name
		/// </summary>
		/// <returns></returns>
		private static string GetOSIdentifier()
		{
			string sProductName = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "ProductName", "Unknown").ToString();
			// Missing values default to "0", so a registry without both numeric values gives
			// "0.0".
			int nMajorVersion = int.Parse(string.Format("{0}", Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "CurrentMajorVersionNumber", "0")));
			int nMinorVersion = int.Parse(string.Format("{0}", Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "CurrentMinorVersionNumber", "0")));
			string sFull = string.Format("{0}.{1}", nMajorVersion, nMinorVersion);
			if (sFull.Equals("0.0", StringComparison.OrdinalIgnoreCase))
			{
				// For example, "6.3" is split at the dot into major 6 and minor 3, which maps to
				// Win8.1.
				sFull = string.Format("{0}", Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion", "CurrentVersion", "0.0"));
				nMajorVersion = int.Parse(sFull.Substring(0, sFull.IndexOf(".")));
				nMinorVersion = int.Parse(sFull.Substring(sFull.IndexOf(".") + 1));
			}

			return GenerateTelsaviaOSIdentifier(nMajorVersion, nMinorVersion);
		}

		/// <summary>
		/// Product version in major.minor form
		/// </summary>
		public static string PRODUCT_VERSION { get { return string.Format("{0}.{1:00}", Constants.K3000_MajorVersion, Constants.K3000_MinorVersion); } }

		/// <summary>
		/// This generates our user agent string for the FileUpload. Current format is Win|OSType|PlatformType|DocumentOutput|VersionNumber|MediaType|CustomDefineCount
		/// </summary>
		public static string UserAgentString
		{
			get
			{
				// The registry is read again on every get; for example, a 64-bit Windows 10
				// machine yields "Win|Win10|64Bit|ULUploader|22.11|web|0".
				return string.Format("Win|{0}|{1}|ULUploader|{2}|web|0", GetOSIdentifier(), Environment.Is64BitOperatingSystem ? "64Bit" : "32Bit", PRODUCT_VERSION);
			}
		}
	}
}
