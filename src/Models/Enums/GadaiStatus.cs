/*
 * Four Gadai states passed to UpdateStatus; member order fixes values 0 to 3.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum GadaiStatus
    {
        AKTIF,
        LUNAS,
        DIPERPANJANG,
        DILELANG
    }
}
