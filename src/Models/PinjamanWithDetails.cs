/*
 * Defines display-ready models: a loan row carrying customer and item names, a monthly
 * interest-and-penalty recap row, and a helper that names months in Indonesian. Dates are stored
 * as Unix milliseconds and rendered in local time. Computed properties build the strings the UI
 * binds to, so only the stored fields need setting.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class PinjamanWithDetails
{
    public string Id { get; set; } = string.Empty;
    public string NomorPinjaman { get; set; } = string.Empty;
    public string NasabahNama { get; set; } = string.Empty;
    public string BarangNama { get; set; } = string.Empty;
    public long JumlahPinjaman { get; set; }
    public double BungaPersen { get; set; }
    public StatusPinjaman Status { get; set; }
    public long TglPinjaman { get; set; }
    public long TglJatuhTempo { get; set; }
    public long SisaPokok { get; set; }
    public long AngsuranPokok { get; set; }
    public long AngsuranBunga { get; set; }
    /// <summary>
    /// Shows the combined instalment, so 500000 + 25000 becomes "Rp 525,000" under a culture that
    /// groups with commas. The separator follows the current culture.
    /// </summary>
    public string AngsuranDisplay => $"Rp {AngsuranPokok + AngsuranBunga:N0}";
    public string PeriodeStr { get; set; } = string.Empty;
    public string MetodeStr { get; set; } = string.Empty;
    public string StatusDisplay => Status.ToString();
    public string TglPinjamanDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglPinjaman).LocalDateTime.ToString("dd/MM/yyyy");
    public string TglJatuhTempoDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglJatuhTempo).LocalDateTime.ToString("dd/MM/yyyy");
}

public class RekapBungaDendaItem
{
    public int    Tahun       { get; set; }
    public int    Bulan       { get; set; }
    /// <summary>
    /// A month outside 1–12 yields "?" followed by the year.
    /// </summary>
    public string Periode     => $"{BulanHelper.GetNama(Bulan)} {Tahun}";
    public long   TotalBunga  { get; set; }
    public long   TotalDenda  { get; set; }
    public long   GrandTotal  => TotalBunga + TotalDenda;
}

public static class BulanHelper
{
    /// <summary>
    /// Index 0 is a placeholder so month numbers 1–12 index the array directly.
    /// </summary>
    private static readonly string[] Nama =
        ["", "Januari","Februari","Maret","April","Mei","Juni",
           "Juli","Agustus","September","Oktober","November","Desember"];
    public static string GetNama(int bulan) =>
        bulan is >= 1 and <= 12 ? Nama[bulan] : "?";
}
