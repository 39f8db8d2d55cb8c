/*
 * Five fixed category values; member order sets their underlying integers 0 to 4.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum KategoriBarang
    {
        ELEKTRONIK,
        PERHIASAN,
        KENDARAAN,
        FURNITUR,
        LAINNYA
    }
}
