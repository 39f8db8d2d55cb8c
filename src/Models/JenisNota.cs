/*
 * Four JenisNota kinds; GADAI is zero and therefore the default value.
 */
namespace Lanlanex.WPF.Models
{
    public enum JenisNota
    {
        GADAI,
        PELUNASAN,
        PERPANJANGAN,
        LELANG
    }
}
