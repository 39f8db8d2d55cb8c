/*
 * Transaction kinds; TransaksiDao stores and parses these names, so renaming breaks rows.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum TransaksiJenis
    {
        GADAI,
        BAYAR,
        PERPANJANG,
        DENDA,
        LELANG
    }
}
