/*
 * Flat history row for one of a customer's gadai contracts. It carries the item's category, market
 * price and appraisal alongside the loan terms, total paid and remaining balance. SudahLunas is
 * stored independently and is not derived from SisaPinjaman.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class RiwayatNasabah
{
    public string Id { get; set; } = string.Empty;
    public string IdNasabah { get; set; } = string.Empty;
    public string IdBarang { get; set; } = string.Empty;
    public string NomorBon { get; set; } = string.Empty;
    public string BarangNama { get; set; } = string.Empty;
    public string BarangKategori { get; set; } = string.Empty;
    public long JumlahPinjaman { get; set; }
    public double Bunga { get; set; }
    public int JangkaWaktuHari { get; set; }
    public GadaiStatus Status { get; set; }
    public long BarangHargaPasar { get; set; }
    public long BarangHargaTaksir { get; set; }
    public long TotalDibayar { get; set; }
    public long SisaPinjaman { get; set; }
    public bool SudahLunas { get; set; }
}
