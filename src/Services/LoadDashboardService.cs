/*
 * Builds the dashboard figures by loading all pledges, payments, transactions, customers and
 * non-pledge loans. It splits pledges and loans by status and sums amounts in memory with
 * TotalLong. Non-pledge loan receipts, fees and remaining principal come from aggregate queries on
 * PinjamanTransaksiDao instead. The outstanding pledge balance is worked out per open pledge
 * against that pledge's payment total.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class LoadDashboardService(
    NasabahDao nasabahDao, GadaiDao gadaiDao, PembayaranDao pembayaranDao,
    TransaksiDao transaksiDao, PinjamanDao pinjamanDao, PinjamanTransaksiDao pinjamanTransaksiDao, DateTimeUtil dt)
{
    public DashboardData Execute()
    {
        long now = dt.Now();
        long startOfDay = dt.StartOfDay(now);
        long endOfDay = dt.EndOfDay(now);

        var semuaGadai = gadaiDao.GetAll();
        // Open means AKTIF or DIPERPANJANG, the same statuses BayarGadaiService accepts payments
        // for.
        var gadaiAktif = semuaGadai.FindAll(g => g.Status == GadaiStatus.AKTIF || g.Status == GadaiStatus.DIPERPANJANG);
        var gadaiLunas = semuaGadai.FindAll(g => g.Status == GadaiStatus.LUNAS);
        var jatuhTempo = gadaiDao.GetJatuhTempo(startOfDay, endOfDay);
        var semuaPembayaran = pembayaranDao.GetAll();
        var semuaTransaksi = transaksiDao.GetAll();
        // Keeps the first five transactions in the order GetAll returns them; with five or fewer,
        // the whole list is used.
        var transaksiTerbaru = semuaTransaksi.Count > 5 ? semuaTransaksi.GetRange(0, 5) : semuaTransaksi;

        // Pinjaman
        var semuaPinjaman = pinjamanDao.GetAll();
        var pinjamanAktif = semuaPinjaman.FindAll(p => p.Status == StatusPinjaman.AKTIF);
        var pinjamanLunas = semuaPinjaman.FindAll(p => p.Status == StatusPinjaman.LUNAS);
        long totalPinjamanNonGadai = TotalLong(semuaPinjaman, p => p.JumlahPinjaman);
        long penerimaanPinjamanNonGadai = pinjamanTransaksiDao.GetTotalJumlahBayar();
        long dendaPinjamanNonGadai = pinjamanTransaksiDao.GetTotalDenda();
        long sisaPinjamanNonGadai = pinjamanTransaksiDao.GetTotalSisaPokokAktif();

        // Total barang gadai (semua barang, tidak peduli status)
        int totalBarangGadai = gadaiDao.GetAll().Count;

        // TotalPinjaman adds only open pledges' principal but every non-pledge loan's principal,
        // while PengeluaranGadai counts the principal of every pledge regardless of status.
        return new DashboardData
        {
            TotalNasabah = nasabahDao.GetAll().Count,
            GadaiAktif = gadaiAktif.Count,
            GadaiLunas = gadaiLunas.Count,
            PinjamanAktif = pinjamanAktif.Count,
            PinjamanLunas = pinjamanLunas.Count,
            JatuhTempoHariIni = jatuhTempo.Count,
            TotalPinjaman = TotalLong(gadaiAktif, g => g.JumlahPinjaman) + totalPinjamanNonGadai,
            // Penerimaan (uang masuk ke kas)
            PenerimaanGadai = TotalLong(semuaPembayaran, p => p.JumlahBayar),
            PenerimaanPinjaman = penerimaanPinjamanNonGadai,
            // Pengeluaran (uang keluar dari kas)
            PengeluaranGadai = TotalLong(semuaGadai, g => g.JumlahPinjaman),
            PengeluaranPinjaman = totalPinjamanNonGadai,
            // Denda & sisa
            DendaGadai = TotalLong(semuaPembayaran, p => p.Denda),
            DendaPinjaman = dendaPinjamanNonGadai,
            SisaPinjaman = sisaPinjamanNonGadai,
            SisaGadai = CalcSisaGadai(gadaiAktif, semuaPembayaran),
            TotalBarangGadai = totalBarangGadai,
            TransaksiTerbaru = transaksiTerbaru
        };
    }

    /// <summary>
    /// Sums a long field over a list; an empty list gives 0.
    /// </summary>
    private static long TotalLong<T>(List<T> items, Func<T, long> selector)
    {
        long total = 0;
        foreach (T item in items) total += selector(item);
        return total;
    }

    /// <summary>
    /// For each open pledge, the amount owed is principal plus interest by the same formula as
    /// HitungBungaService, minus that pledge's payment total; an overpaid pledge adds nothing
    /// instead of going negative, so 1,030,000 owed against 1,100,000 paid contributes 0.
    /// </summary>
    private long CalcSisaGadai(List<Gadai> gadaiAktif, List<Pembayaran> semuaPembayaran)
    {
        long totalSisa = 0;
        foreach (var gadai in gadaiAktif)
        {
            // One DAO call per open pledge.
            long totalBayar = pembayaranDao.GetTotalByGadai(gadai.Id);
            long bunga = (long)(gadai.JumlahPinjaman * (gadai.Bunga / 100.0) * gadai.JangkaWaktuHari);
            long total = gadai.JumlahPinjaman + bunga;
            long sisa = total - totalBayar;
            if (sisa > 0) totalSisa += sisa;
        }
        return totalSisa;
    }
}
