/*
 * Opens a new pledge on an item. It validates the amount, term and rate, checks that the item
 * exists and is not already in an open pledge, and caps the loan at a share of the item's market
 * price. It then inserts the pledge and a GADAI transaction stamped with the same time. Every
 * check runs before the first write, so a rejected request stores nothing. The returned pledge
 * carries its generated id, bon number and dates.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class BuatGadaiService(GadaiDao gadaiDao, BarangDao barangDao, TransaksiDao transaksiDao, IdGenerator idGen, DateTimeUtil dt)
{
    /// <summary>
    /// Loan cap as a fraction of HargaPasar.
    /// </summary>
    private const double MAKS_PINJAMAN_PERSEN = 0.80; // Maks 80% dari harga pasar

    public Gadai Execute(string idNasabah, string idBarang, long jumlahPinjaman, int jangkaWaktuHari,
        double persenBunga = 0.1, long biayaAdmin = 0, long biayaProvisi = 0, double dendaPerHari = 0)
    {
        // Validasi input
        if (jumlahPinjaman <= 0) throw new ArgumentException("Jumlah pinjaman harus > 0");
        // Both bounds are inclusive, so 1 and 365 pass.
        if (jangkaWaktuHari < 1 || jangkaWaktuHari > 365) throw new ArgumentException("Jangka waktu 1-365 hari");
        // The rate is a percent per day in the interest formula used elsewhere, so the default 0.1
        // means 0.1% daily.
        if (persenBunga <= 0) throw new ArgumentException("Persentase bunga harus > 0");

        var barang = barangDao.GetById(idBarang);
        if (barang == null) throw new InvalidOperationException("Barang tidak ditemukan");

        // One item may back only one open pledge (AKTIF or DIPERPANJANG) at a time.
        var gadaiAktif = gadaiDao.GetAktif();
        // The check loads every open pledge and scans the list in memory.
        if (gadaiAktif.Any(g => g.IdBarang == idBarang))
            throw new InvalidOperationException("Barang sedang dalam gadai AKTIF");

        // The cast truncates: a market price of 1,250,001 gives a cap of 1,000,000, and a loan
        // equal to the cap is allowed.
        long maksPinjaman = (long)(barang.NilaiTaksir.HargaPasar * MAKS_PINJAMAN_PERSEN);
        if (jumlahPinjaman > maksPinjaman)
            throw new ArgumentException($"Pinjaman maksimal {maksPinjaman} (80% dari harga pasar)");

        long now = dt.Now();
        // The due date is the term in milliseconds after now; the 1000L keeps the product in long,
        // so 30 days adds 2,592,000,000.
        var gadai = new Gadai
        {
            Id = idGen.NewId("GDI"),
            IdNasabah = idNasabah,
            IdBarang = idBarang,
            NomorBon = idGen.NewBonNumber(),
            JumlahPinjaman = jumlahPinjaman,
            Bunga = persenBunga,
            JangkaWaktuHari = jangkaWaktuHari,
            BiayaAdmin = biayaAdmin,
            BiayaProvisi = biayaProvisi,
            DendaPerHari = dendaPerHari,
            Status = GadaiStatus.AKTIF,
            TglGadai = now,
            TglJatuhTempo = now + jangkaWaktuHari * 24 * 60 * 60 * 1000L
        };
        gadaiDao.Insert(gadai);

        transaksiDao.Insert(new Transaksi
        {
            Id = idGen.NewId("TRX"),
            IdGadai = gadai.Id,
            Jenis = TransaksiJenis.GADAI,
            Jumlah = jumlahPinjaman,
            Keterangan = "Gadai baru - " + barang.Nama,
            CreatedAt = now
        });

        return gadai;
    }
}
