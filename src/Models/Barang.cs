/*
 * Pawned-item record holding its valuation. Entry and exit times are Unix epoch milliseconds, and
 * the display properties show a zero (unset) time as "-" instead of a local dd/MM/yyyy date.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class Barang
{
    public string Id { get; set; } = string.Empty;
    public string Nama { get; set; } = string.Empty;
    public KategoriBarang Kategori { get; set; }
    public string Deskripsi { get; set; } = string.Empty;
    public NilaiTaksir NilaiTaksir { get; set; } = new();
    public long TglMasuk { get; set; }
    public long TglKeluar { get; set; }
    public string TglMasukDisplay => TglMasuk > 0 ? DateTimeOffset.FromUnixTimeMilliseconds(TglMasuk).LocalDateTime.ToString("dd/MM/yyyy") : "-";
    public string TglKeluarDisplay => TglKeluar > 0 ? DateTimeOffset.FromUnixTimeMilliseconds(TglKeluar).LocalDateTime.ToString("dd/MM/yyyy") : "-";
}
