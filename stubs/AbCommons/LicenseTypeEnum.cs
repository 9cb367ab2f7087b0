// Stand-in for the maker's AbCommons.Enums.LicenseTypeEnum: only the members this code names.
namespace AbCommons.Enums
{
    public enum LicenseTypeEnum
    {
        NoLicense,
        Shareware,
        TRIAL,
        AandBandC,
        Premium
    }
}
