/*
 * Extends an AKTIF pledge by a number of days. It marks the pledge DIPERPANJANG and logs a
 * zero-amount PERPANJANG transaction. It then pushes the due date and term forward and stores
 * them. The returned object carries the new status, due date and term.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class PerpanjangGadaiService(GadaiDao gadaiDao, TransaksiDao transaksiDao, IdGenerator idGen, DateTimeUtil dt)
{
    private const int DEFAULT_PERPANJANG_HARI = 60;

    public Gadai Execute(string idGadai, int tambahanHari = DEFAULT_PERPANJANG_HARI)
    {
        var gadai = gadaiDao.GetById(idGadai);
        if (gadai == null) throw new InvalidOperationException("Gadai tidak ditemukan");
        // Only AKTIF passes, so a pledge already DIPERPANJANG cannot be extended here.
        if (gadai.Status != GadaiStatus.AKTIF) throw new InvalidOperationException("Hanya gadai AKTIF yang bisa diperpanjang");

        long now = dt.Now();
        // The status is stored here; the new due date and term are stored below, once computed.
        gadaiDao.UpdateStatus(idGadai, GadaiStatus.DIPERPANJANG);
        // Jumlah is 0 because no money moves on an extension.
        transaksiDao.Insert(new Transaksi
        {
            Id = idGen.NewId("TRX"),
            IdGadai = idGadai,
            Jenis = TransaksiJenis.PERPANJANG,
            Jumlah = 0,
            Keterangan = $"Perpanjang {tambahanHari} hari",
            CreatedAt = now
        });

        gadai.Status = GadaiStatus.DIPERPANJANG;
        // The due date moves from the old due date, not from now: 60 days adds 5,184,000,000 ms.
        gadai.TglJatuhTempo += tambahanHari * (1000L * 60 * 60 * 24);
        // A longer term also raises the interest that HitungBungaService and the dashboard
        // compute, since both multiply by JangkaWaktuHari.
        gadai.JangkaWaktuHari += tambahanHari;
        gadaiDao.UpdateJatuhTempo(idGadai, gadai.TglJatuhTempo, gadai.JangkaWaktuHari);
        return gadai;
    }
}
