/*
 * Profit-and-loss rows and totals. LabaBersih is income minus expenses, and StatusLaba reads
 * "RUGI" only below zero, so a break-even result of 0 shows "LABA".
 */
namespace Lanlanex.WPF.Models;

public class LabaRugiItem
{
    public string Kategori { get; set; } = string.Empty;
    public string Uraian { get; set; } = string.Empty;
    public long Jumlah { get; set; }
    public string FormatRp => $"Rp {Jumlah:N0}";
}

public class LabaRugiSummary
{
    public long TotalPendapatan { get; set; }
    public long TotalBeban { get; set; }
    public long LabaBersih => TotalPendapatan - TotalBeban;
    public string StatusLaba => LabaBersih < 0 ? "RUGI" : "LABA";
}
