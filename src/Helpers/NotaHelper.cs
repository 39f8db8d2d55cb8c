/*
 * Builds Nota receipts for three transaction kinds (gadai, pelunasan and lelang), each with a new
 * GUID string as its Id. The caller supplies names, amounts and Unix timestamps. Only the gadai
 * builder computes its own total; pelunasan takes a ready-made total, and lelang uses the auction
 * price as the total.
 */
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Helpers;

public static class NotaHelper
{
    /// <summary>
    /// TotalBayar is the loan plus admin and provision fees, while bunga is stored but not added.
    /// For example, 1,000,000 + 10,000 + 5,000 gives 1,015,000. Denda starts at 0.
    /// </summary>
    public static Nota CreateNotaGadai(string nomorBon, string nasabahNama, string barangNama,
        long jumlahPinjaman, double bunga, long biayaAdmin, long biayaProvisi, long tglTransaksi,
        long? tglJatuhTempo)
    {
        return new Nota
        {
            Id = Guid.NewGuid().ToString(),
            NomorBon = nomorBon,
            JenisNota = JenisNota.GADAI,
            NasabahNama = nasabahNama,
            BarangNama = barangNama,
            JumlahPinjaman = jumlahPinjaman,
            Bunga = bunga,
            BiayaAdmin = biayaAdmin,
            BiayaProvisi = biayaProvisi,
            Denda = 0,
            TotalBayar = jumlahPinjaman + biayaAdmin + biayaProvisi,
            TglTransaksi = tglTransaksi,
            TglJatuhTempo = tglJatuhTempo
        };
    }

    /// <summary>
    /// No fee fields or due date are set here, so they keep Nota's defaults.
    /// </summary>
    public static Nota CreateNotaPelunasan(string nomorBon, string nasabahNama, string barangNama,
        long jumlahPinjaman, double bunga, long denda, long totalBayar, long tglTransaksi)
    {
        return new Nota
        {
            Id = Guid.NewGuid().ToString(),
            NomorBon = nomorBon,
            JenisNota = JenisNota.PELUNASAN,
            NasabahNama = nasabahNama,
            BarangNama = barangNama,
            JumlahPinjaman = jumlahPinjaman,
            Bunga = bunga,
            Denda = denda,
            TotalBayar = totalBayar,
            TglTransaksi = tglTransaksi
        };
    }

    /// <summary>
    /// JumlahPinjaman is forced to 0 and the auction price goes into TotalBayar.
    /// </summary>
    public static Nota CreateNotaLelang(string nomorBon, string nasabahNama, string barangNama,
        long hargaLelang, long tglTransaksi)
    {
        return new Nota
        {
            Id = Guid.NewGuid().ToString(),
            NomorBon = nomorBon,
            JenisNota = JenisNota.LELANG,
            NasabahNama = nasabahNama,
            BarangNama = barangNama,
            JumlahPinjaman = 0,
            TotalBayar = hargaLelang,
            TglTransaksi = tglTransaksi
        };
    }
}
