/*
 * One ledger entry linked to a gadai through IdGadai. CreatedAt holds Unix milliseconds, which
 * CreatedAtDisplay renders in local time as dd/MM/yyyy HH:mm.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class Transaksi
{
    public string Id { get; set; } = string.Empty;
    public string IdGadai { get; set; } = string.Empty;
    public TransaksiJenis Jenis { get; set; }
    public long Jumlah { get; set; }
    public string Keterangan { get; set; } = string.Empty;
    public long CreatedAt { get; set; }
    public string CreatedAtDisplay => DateTimeOffset.FromUnixTimeMilliseconds(CreatedAt).LocalDateTime.ToString("dd/MM/yyyy HH:mm");
}
