using System.Collections.Generic;

namespace Controller.SmartData
{
    /// <summary>
    /// One physical drive (Win32_DiskDrive) with its SMART attributes.
    /// </summary>
    public class Drive
    {
        /// <summary>
        /// SMART attributes that only solid-state drives report.
        /// </summary>
        private static readonly SmartAttributeType[] ssdAttributes =
        {
            SmartAttributeType.WearLevelingCount,
            SmartAttributeType.WearRangeDelta,
            SmartAttributeType.SSDLifeLeft,
            SmartAttributeType.MediaWearoutIndicator
        };

        public string Name { get; set; }
        public string InterfaceType { get; set; }
        public decimal Size { get; set; }
        public string PNPDeviceID { get; set; }
        public string DeviceID { get; set; }
        public int PartitionsNumber { get; set; }
        public List<Capability> Capabilities { get; set; }
        public List<SmartAttribute> SmartAttributes { get; set; }

        /// <summary>
        /// True when the model name contains "SSD" or a SMART attribute is one that only
        /// solid-state drives report.
        /// </summary>
        public bool isSSD
        {
            get
            {
                if (Name != null && Name.ToUpperInvariant().Contains("SSD"))
                {
                    return true;
                }
                if (SmartAttributes != null)
                {
                    foreach (SmartAttribute attribute in SmartAttributes)
                    {
                        if (System.Array.IndexOf(ssdAttributes, (SmartAttributeType)attribute.Id) >= 0)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
    }
}
