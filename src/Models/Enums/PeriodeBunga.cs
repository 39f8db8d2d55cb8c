/*
 * Three PeriodeBunga choices; HARIAN is zero and so the default value.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum PeriodeBunga
    {
        HARIAN,
        MINGGUAN,
        BULANAN
    }
}
