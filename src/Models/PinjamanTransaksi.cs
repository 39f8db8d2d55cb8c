/*
 * Records one instalment payment on a loan, split into interest, penalty and principal, along with
 * the principal still remaining afterwards.
 */
namespace Lanlanex.WPF.Models;

public class PinjamanTransaksi
{
    public string Id { get; set; } = string.Empty;
    public string IdPinjaman { get; set; } = string.Empty;
    public int AngsuranKe { get; set; }
    public long JumlahBayar { get; set; }
    public long BungaBayar { get; set; }
    public long Denda { get; set; }
    public long PokokBayar { get; set; }
    public long SisaPokok { get; set; }
    public long TglBayar { get; set; }
    /// <summary>
    /// TglBayar is Unix milliseconds and is shown in the machine's local time.
    /// </summary>
    public string TglBayarDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglBayar).LocalDateTime.ToString("dd/MM/yyyy HH:mm");
    public string MetodeBayar { get; set; } = string.Empty;
    /// <summary>
    /// Defaults to LUNAS unless set.
    /// </summary>
    public string Status { get; set; } = "LUNAS";
}
