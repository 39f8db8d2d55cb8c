/*
 * Three Lelang states; member order fixes their underlying values 0, 1, 2.
 */
namespace Lanlanex.WPF.Models.Enums
{
    public enum LelangStatus
    {
        DIJADWALKAN,
        TERLAKSANA,
        DIBATALKAN
    }
}
