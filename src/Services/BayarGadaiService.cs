/*
 * Records a payment against a pledge. It loads the pledge and rejects it unless it is open. It
 * checks whether earlier payments plus this one cover principal plus interest, and computes a late
 * fee. It then writes a payment row, updates the pledge status and logs a BAYAR transaction. All
 * three writes share one timestamp from dt.Now(), and the result echoes the amount, the fee and
 * whether the pledge is now paid off.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

/// <summary>
/// Summary handed back to the caller; Denda is the late fee worked out at the moment of payment.
/// </summary>
public class BayarResult
{
    public long JumlahBayar { get; set; }
    public long Denda { get; set; }
    public bool IsLunas { get; set; }
}

public class BayarGadaiService(GadaiDao gadaiDao, PembayaranDao pembayaranDao, TransaksiDao transaksiDao, IdGenerator idGen, DateTimeUtil dt, HitungBungaService hitungBunga)
{
    public BayarResult Execute(string idGadai, long jumlahBayar, string metodeBayar)
    {
        var gadai = gadaiDao.GetById(idGadai);
        if (gadai == null) throw new InvalidOperationException("Gadai tidak ditemukan");
        // Only AKTIF and DIPERPANJANG pledges accept payments; any other status throws before
        // anything is written.
        if (gadai.Status != GadaiStatus.AKTIF && gadai.Status != GadaiStatus.DIPERPANJANG)
            throw new InvalidOperationException("Gadai sudah lunas atau dilelang");

        long now = dt.Now();
        // Principal plus the interest over the term, e.g. 1,000,000 at 0.1 for 30 days adds 30,000.
        long totalKewajiban = hitungBunga.Hitung(gadai.JumlahPinjaman, gadai.JangkaWaktuHari, gadai.Bunga).TotalKewajiban;
        // Earlier payments count too, so the payment that completes the total pays the pledge off.
        bool isLunas = pembayaranDao.GetTotalByGadai(idGadai) + jumlahBayar >= totalKewajiban;

        // Hitung denda jika telat
        long denda = 0;
        // No fee before the due date, or when the daily rate is zero or below.
        if (now > gadai.TglJatuhTempo && gadai.DendaPerHari > 0)
        {
            // Whole days late, truncated, because timestamps are milliseconds: 36 hours late gives
            // 1 day.
            long hariTelat = (now - gadai.TglJatuhTempo) / (1000L * 60 * 60 * 24);
            // DendaPerHari is a percent of the principal per day, with at least one day charged:
            // 1,000,000 at 0.5 for 3 days late gives 15,000, and 10 hours late still counts as 1
            // day.
            denda = (long)(gadai.JumlahPinjaman * (gadai.DendaPerHari / 100.0) * Math.Max(1, hariTelat));
        }

        pembayaranDao.Insert(new Pembayaran
        {
            Id = idGen.NewId("BYR"),
            IdGadai = idGadai,
            JumlahBayar = jumlahBayar,
            Denda = denda,
            Status = isLunas ? PembayaranStatus.LUNAS : PembayaranStatus.SEBAGIAN,
            MetodeBayar = metodeBayar,
            TglBayar = now
        });

        // A paid-off pledge becomes LUNAS; otherwise the status written is AKTIF.
        gadaiDao.UpdateStatus(idGadai, isLunas ? GadaiStatus.LUNAS : GadaiStatus.AKTIF);
        // The transaction logs only the amount paid, without the fee.
        transaksiDao.Insert(new Transaksi
        {
            Id = idGen.NewId("TRX"),
            IdGadai = idGadai,
            Jenis = TransaksiJenis.BAYAR,
            Jumlah = jumlahBayar,
            Keterangan = $"Pembayaran - {metodeBayar}",
            CreatedAt = now
        });

        return new BayarResult { JumlahBayar = jumlahBayar, Denda = denda, IsLunas = isLunas };
    }
}
