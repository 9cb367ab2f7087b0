/*
 * Maps Environment.OSVersion to a WindowsVersion value and the OS bitness, and joins both with the
 * version number and service pack into one text.
 */
using System;

namespace DradeRia
{
	/// <summary>
	/// Beschreibung des laufenden Betriebssystems.
	/// </summary>
	public static class WindowsVersionInfo
	{
		/// <summary>
		/// Version des Systems.
		/// </summary>
		public static WindowsVersion Version
		{
			get
			{
				OperatingSystem os = Environment.OSVersion;
				Version v = os.Version;
				if (os.Platform == PlatformID.Win32Windows)
				{
					// The 9x family is told apart by the minor number alone: 4.10 is Win98 and
					// 4.90 is WinME.
					if (v.Minor == 10) return WindowsVersion.Win98;
					if (v.Minor == 90) return WindowsVersion.WinME;
				}
				else if (os.Platform == PlatformID.Win32NT)
				{
					// NT versions above 6.1, e.g. 6.2 or 10.0, fall through to UnknownVersion.
					if (v.Major == 4) return WindowsVersion.WinNT;
					if (v.Major == 5 && v.Minor == 0) return WindowsVersion.Win2000;
					if (v.Major == 5 && v.Minor == 1) return WindowsVersion.WinXP;
					if (v.Major == 5 && v.Minor == 2) return WindowsVersion.WinServer2003;
					if (v.Major == 6 && v.Minor == 0) return WindowsVersion.WinVista;
					if (v.Major == 6 && v.Minor == 1) return WindowsVersion.Win7;
				}
				return WindowsVersion.UnknownVersion;
			}
		}

		/// <summary>
		/// Bitbreite des Systems.
		/// </summary>
		public static WindowsVersionBitness Bitness
		{
			get { return Environment.Is64BitOperatingSystem ? WindowsVersionBitness.X64Bit : WindowsVersionBitness.X32Bit; }
		}

		/// <summary>
		/// Version, Bitbreite, Versionsnummer und Service Pack, z.B. "Win7 X64Bit 6.1.7601 Service Pack 1".
		/// </summary>
		public static string VersionString
		{
			get
			{
				OperatingSystem os = Environment.OSVersion;
				// Trim drops the trailing space when ServicePack is empty, giving e.g. "Win7
				// X64Bit 6.1.7601".
				return (Version + " " + Bitness + " " + os.Version.Major + "." + os.Version.Minor + "." + os.Version.Build + " " + os.ServicePack).Trim();
			}
		}
	}
}
