/*
 * Three StatusPinjaman values; AKTIF is zero, so unset fields read AKTIF.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum StatusPinjaman
    {
        AKTIF,
        LUNAS,
        DIHAPUS
    }
}
