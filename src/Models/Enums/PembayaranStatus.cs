/*
 * Three Pembayaran states; LUNAS is zero, the default for unset fields.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum PembayaranStatus
    {
        LUNAS,
        SEBAGIAN,
        DITAGIH
    }
}
