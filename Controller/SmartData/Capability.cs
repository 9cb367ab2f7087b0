/*
 * Named integer codes for drive capabilities such as SMART notification or removable media; each
 * member has an explicit value, with Unknown as zero.
 */
namespace Controller.SmartData
{
    public enum Capability : int
    {
        Unknown = 0,
        Other = 1,
        SequentialAccess = 2,
        RandomAccess = 3, 
        SupportsWriting = 4,
        Encryption = 5,
        Compression = 6,
        SupportsRemovableMedia = 7,
        ManualCleaning = 8,
        AutomaticCleaning = 9,
        SMARTNotification = 10,
        SupportsDualSidedMedia = 11,
        EjectionPriorDriveDismountNotRequired = 12
    }
}
