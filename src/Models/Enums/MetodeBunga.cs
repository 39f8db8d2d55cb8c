/*
 * Two MetodeBunga choices; MENETAP is zero and so the default value.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum MetodeBunga
    {
        MENETAP,
        MENURUN
    }
}
