/*
 * Creates, prices and settles non-pawn loans. BuatPinjaman stamps a new loan as AKTIF, derives its
 * due date from the period and term, and stores it. HitungTotalBunga and HitungAngsuran only
 * compute and do not touch storage, and Lunas moves a stored loan to LUNAS once. Ids come from the
 * shared IdGenerator and times from DateTimeUtil, in epoch milliseconds.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class PinjamanService
{
    private readonly PinjamanDao _pinjamanDao;
    private readonly IdGenerator _idGen;
    private readonly DateTimeUtil _dt;

    public PinjamanService(PinjamanDao pinjamanDao, IdGenerator idGen, DateTimeUtil dt)
    {
        _pinjamanDao = pinjamanDao;
        _idGen = idGen;
        _dt = dt;
    }

    public PinjamanNonGadai BuatPinjaman(
        string idNasabah, string idBarang, long jumlah,
        double bungaPersen, PeriodeBunga periode, MetodeBunga metode,
        int jangkaWaktu, long biayaAdmin, double dendaPerHari = 0)
    {
        var item = new PinjamanNonGadai
        {
            Id = _idGen.NewId("PJM"),
            IdNasabah = idNasabah,
            IdBarang = idBarang,
            NomorPinjaman = $"PJ-{_dt.Now():x8}",
            JumlahPinjaman = jumlah,
            BungaPersen = bungaPersen,
            DendaPerHari = dendaPerHari,
            Periode = periode,
            Metode = metode,
            JangkaWaktu = jangkaWaktu,
            BiayaAdmin = biayaAdmin,
            Status = StatusPinjaman.AKTIF,
            TglPinjaman = _dt.Now()
        };

        // Needs TglPinjaman to be set already, which is why it runs after the object is built
        // rather than inside the initializer.
        item.TglJatuhTempo = HitungJatuhTempo(item.TglPinjaman, periode, jangkaWaktu);
        _pinjamanDao.Insert(item);
        return item;
    }

    public long HitungTotalBunga(long pokok, double persen, MetodeBunga metode, int jangkaWaktu)
    {
        if (metode == MetodeBunga.MENURUN)
        {
            return HitungBungaMenurun(pokok, persen, jangkaWaktu);
        }
        // Flat interest charges the full principal in every period: 1,000,000 at 2% for 3 periods
        // gives 60,000, truncated to whole units.
        return (long)(pokok * (persen / 100) * jangkaWaktu);
    }

    /// <summary>
    /// Declining interest charges each month on the principal not yet repaid, assuming equal
    /// principal instalments: 900,000 at 2% over 3 months gives 18,000 + 12,000 + 6,000 = 36,000.
    /// With bulan 0 the loop never runs and the result is 0.
    /// </summary>
    private long HitungBungaMenurun(long pokok, double persen, int bulan)
    {
        var pokokPerBulan = (double)pokok / bulan;
        double total = 0;
        for (int i = 0; i < bulan; i++)
        {
            var pokokTersisa = pokok - (pokokPerBulan * i);
            total += pokokTersisa * (persen / 100);
        }
        return (long)total;
    }

    /// <summary>
    /// Builds a per-period schedule with equal principal, interest chosen by method, and the last
    /// row absorbing truncation. For example, 1,000,000 at 2% MENURUN over 3 gives principal
    /// 333,333, 333,333 and 333,334 with interest 20,000, 13,333 and 6,666. A term of 0 returns an
    /// empty list.
    /// </summary>
    public List<(int Bulan, long Pokok, long Bunga, long Total, long Sisa)> HitungAngsuran(
        long pokok, double persen, MetodeBunga metode, int jangkaWaktu)
    {
        var result = new List<(int, long, long, long, long)>();
        var pokokPerBulan = (double)pokok / jangkaWaktu;

        for (int i = 0; i < jangkaWaktu; i++)
        {
            var pokokTersisa = (long)(pokok - (pokokPerBulan * i));
            var bunga = metode == MetodeBunga.MENURUN
                ? (long)(pokokTersisa * (persen / 100))
                : (long)(pokok * (persen / 100));
            var pokokBayar = (long)pokokPerBulan;
            var sisa = pokokTersisa - pokokBayar;

            if (i == jangkaWaktu - 1)
            {
                pokokBayar = pokok - (pokokBayar * (jangkaWaktu - 1));
                sisa = 0;
            }

            var total = pokokBayar + bunga;

            result.Add((i + 1, pokokBayar, bunga, total, sisa));
        }

        return result;
    }

    /// <summary>
    /// Works on the UTC date. AddMonths clamps to the month's last day, so 31 January plus one
    /// month lands at the end of February. Periods not listed fall back to months.
    /// </summary>
    private long HitungJatuhTempo(long tglPinjaman, PeriodeBunga periode, int jangkaWaktu)
    {
        var dt = DateTimeOffset.FromUnixTimeMilliseconds(tglPinjaman);
        return periode switch
        {
            PeriodeBunga.HARIAN => dt.AddDays(jangkaWaktu).ToUnixTimeMilliseconds(),
            PeriodeBunga.MINGGUAN => dt.AddDays(jangkaWaktu * 7).ToUnixTimeMilliseconds(),
            PeriodeBunga.BULANAN => dt.AddMonths(jangkaWaktu).ToUnixTimeMilliseconds(),
            _ => dt.AddMonths(jangkaWaktu).ToUnixTimeMilliseconds()
        };
    }

    /// <summary>
    /// Throws when the loan is missing or already LUNAS; any other status becomes LUNAS with the
    /// current time.
    /// </summary>
    public void Lunas(string id)
    {
        var pinjaman = _pinjamanDao.GetById(id);
        if (pinjaman == null) throw new InvalidOperationException("Pinjaman tidak ditemukan");
        if (pinjaman.Status == StatusPinjaman.LUNAS) throw new InvalidOperationException("Pinjaman sudah lunas");

        pinjaman.Status = StatusPinjaman.LUNAS;
        pinjaman.TglLunas = _dt.Now();
        _pinjamanDao.Update(pinjaman);
    }

    public long GetSisaPokokByBarang(string idBarang)
    {
        return _pinjamanDao.GetTotalAktifByBarang(idBarang);
    }
}
