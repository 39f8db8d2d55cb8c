/*
 * Extension row for a pawn bon: which extension number it is, the loan amount, and the extension
 * and new due times, both shown as local dd/MM/yyyy from epoch milliseconds.
 */
namespace Lanlanex.WPF.Models;

public class PerpanjanganItem
{
    public string Id { get; set; } = string.Empty;
    public string NomorBon { get; set; } = string.Empty;
    public string NasabahNama { get; set; } = string.Empty;
    public int PerpanjanganKe { get; set; }
    public long JumlahPinjaman { get; set; }
    public long TglPerpanjangan { get; set; }
    public long TglJatuhTempoBaru { get; set; }
    public string TglDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglPerpanjangan).LocalDateTime.ToString("dd/MM/yyyy");
    public string JatuhTempoDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglJatuhTempoBaru).LocalDateTime.ToString("dd/MM/yyyy");
}
