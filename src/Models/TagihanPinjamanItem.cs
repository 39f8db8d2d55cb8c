/*
 * One overdue loan bill; Jumlah is always Pokok + Bunga + Denda, so 300000 + 30000 + 5000 gives
 * 335000.
 */
namespace Lanlanex.WPF.Models;

public class TagihanPinjamanItem
{
    public string IdPinjaman { get; set; } = string.Empty;
    public string NomorPinjaman { get; set; } = string.Empty;
    public string Nasabah { get; set; } = string.Empty;
    public int TerlambatPeriode { get; set; }
    public long Pokok { get; set; }
    public long Bunga { get; set; }
    public long Denda { get; set; }
    public long Jumlah => Pokok + Bunga + Denda;
}
