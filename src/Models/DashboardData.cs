/*
 * Holds aggregate counts and money totals split into gadai and pinjaman figures, plus a list of
 * recent transactions.
 */
namespace Lanlanex.WPF.Models;

public class DashboardData
{
    public int TotalNasabah { get; set; }
    public int GadaiAktif { get; set; }
    public int GadaiLunas { get; set; }
    public int PinjamanAktif { get; set; }
    public int PinjamanLunas { get; set; }
    public int JatuhTempoHariIni { get; set; }
    public long TotalPinjaman { get; set; }
    public long PenerimaanGadai { get; set; }
    public long PenerimaanPinjaman { get; set; }
    public long PengeluaranGadai { get; set; }
    public long PengeluaranPinjaman { get; set; }
    public long DendaGadai { get; set; }
    public long DendaPinjaman { get; set; }
    public long SisaPinjaman { get; set; }
    public long SisaGadai { get; set; }
    public int TotalBarangGadai { get; set; }
    /// <summary>
    /// Starts as an empty list so consumers can enumerate it before it is filled.
    /// </summary>
    public List<Transaksi> TransaksiTerbaru { get; set; } = [];
}
