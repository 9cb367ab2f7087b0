/*
 * Turns Environment.OSVersion into a readable Windows name such as "Windows XP Service Pack 3",
 * from the platform, the version numbers and the service pack string. isXP searches that name, and
 * versions not mapped here give an empty string.
 */
using System;
using System.Linq;

namespace Controller
{
    /// <summary>
    /// Helper for operating specific identifications
    /// </summary>
    public class OSInfoHelper
    {
        public const int MAXTITLE = 255;

        /// <summary>
        /// true, when system is windows XP
        /// </summary>
        /// <returns></returns>
        public static bool isXP()
        {
            // This is a substring match, so an XP name with a service pack suffix still counts,
            // while an empty name from an unmapped version returns false.
            if (getOSInfo().Contains("Windows XP"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// name of operating system
        /// </summary>
        /// <returns></returns>
        public static string getOSInfo()
        {
            //Get Operating system information.
            OperatingSystem os = Environment.OSVersion;
            //Get version information about the os.
            Version vs = os.Version;

            //Variable to hold our return value
            string operatingSystem = "";

            if (os.Platform == PlatformID.Win32Windows)
            {

                // The 9x family is told apart by the minor version, 98 SE by its build.
                switch (vs.Minor)
                {
                    case 0:
                        operatingSystem = "95";
                        break;
                    case 10:
                        if (vs.Build == 2222)
                        {
                            operatingSystem = "98SE";
                        }
                        else
                        {
                            operatingSystem = "98";
                        }
                        break;
                    case 90:
                        operatingSystem = "Me";
                        break;
                }
            }
            else if (os.Platform == PlatformID.Win32NT)
            {
                // NT names come from the major version. For 5.x, minor 0 gives "2000" and any
                // other minor gives "XP". For 6.x, minor 0 gives "Vista" and any other minor, 6.2
                // for instance, gives "7". Other majors leave the name empty.
                switch (vs.Major)
                {
                    case 3:
                        operatingSystem = "NT 3.51";
                        break;
                    case 4:
                        operatingSystem = "NT 4.0";
                        break;
                    case 5:
                        if (vs.Minor == 0)
                        {
                            operatingSystem = "2000";
                        }
                        else
                        {
                            operatingSystem = "XP";
                        }
                        break;
                    case 6:
                        if (vs.Minor == 0)
                        {
                            operatingSystem = "Vista";
                        }
                        else
                        {
                            operatingSystem = "7";
                        }
                        break;
                }
            }
            // An empty name stays empty, with no prefix and no service pack. For example, 5.1 with
            // ServicePack "Service Pack 2" becomes "Windows XP Service Pack 2".
            if (operatingSystem != "")
            {
                operatingSystem = "Windows " + operatingSystem;
                if (os.ServicePack != "")
                {
                    operatingSystem += " " + os.ServicePack;
                }

            }

            return operatingSystem;
        }

    }
}
