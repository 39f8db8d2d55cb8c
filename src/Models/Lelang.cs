/*
 * Auction data. Lelang is the stored record tied to a pawn contract by IdGadai, and
 * LelangWithDetails adds the bon number and the customer and item names for display, with the date
 * as local dd/MM/yyyy and the amounts as "Rp" strings.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class Lelang
{
    public string Id { get; set; } = string.Empty;
    public string IdGadai { get; set; } = string.Empty;
    public long TglLelang { get; set; }
    public long HargaLelang { get; set; }
    public long BiayaAdmin { get; set; }
    public LelangStatus Status { get; set; }
    public string Keterangan { get; set; } = string.Empty;
}

public class LelangWithDetails
{
    public string Id { get; set; } = string.Empty;
    public string NoLelang { get; set; } = string.Empty;
    public string IdGadai { get; set; } = string.Empty;
    public string NomorBon { get; set; } = string.Empty;
    public string NasabahNama { get; set; } = string.Empty;
    public string BarangNama { get; set; } = string.Empty;
    public long HargaLelang { get; set; }
    public long BiayaAdmin { get; set; }
    public LelangStatus Status { get; set; }
    public long TglLelang { get; set; }
    public string Keterangan { get; set; } = string.Empty;
    public string StatusDisplay => Status.ToString();
    public string TglLelangDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglLelang).LocalDateTime.ToString("dd/MM/yyyy");
    /// <summary>
    /// Formats with the current culture's group separator, so the output can differ from
    /// CurrencyFormatter, which always uses id-ID.
    /// </summary>
    public string HargaLelangRp => $"Rp {HargaLelang:N0}";
    public string BiayaAdminRp => $"Rp {BiayaAdmin:N0}";
}
