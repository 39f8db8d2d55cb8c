/*
 * Cash-flow rows and their totals. SaldoAkhir is receipts minus spending, so 5,000,000 in and
 * 3,200,000 out gives 1,800,000, and it is negative when spending is larger.
 */
namespace Lanlanex.WPF.Models;

public class ArusKasItem
{
    public string Kategori { get; set; } = string.Empty;
    public string Uraian { get; set; } = string.Empty;
    public long Jumlah { get; set; }
    public string Tgl { get; set; } = string.Empty;
    public string FormatRp => $"Rp {Jumlah:N0}";
}

public class ArusKasSummary
{
    public long TotalPenerimaan { get; set; }
    public long TotalPengeluaran { get; set; }
    public long SaldoAkhir => TotalPenerimaan - TotalPengeluaran;
}
