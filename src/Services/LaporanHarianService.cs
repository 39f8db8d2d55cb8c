/*
 * Builds a one-day summary. The service asks DateTimeUtil for the start and end bounds of the
 * given day, then pulls that day's transactions, per-kind totals, payments and new pawns from the
 * DAOs. It packs the counts and the summed payment amount into a LaporanHarianResult, using
 * LaporanHelper to add up the payments.
 */
using System.Collections.Generic;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    public static class LaporanHelper
    {
        /// <summary>
        /// Adds up the long value picked from each item, in list order. An empty list gives 0, and
        /// amounts of 50,000 and 25,000 give 75,000.
        /// </summary>
        public static long TotalLong<T>(List<T> items, System.Func<T, long> selector)
        {
            long total = 0;
            foreach (var item in items)
                total += selector(item);
            return total;
        }
    }

    public class LaporanHarianResult
    {
        public long Tanggal { get; set; }
        public int TotalTransaksi { get; set; }
        public List<RingkasanTransaksi> Ringkasan { get; set; } = new();
        public long TotalPembayaran { get; set; }
        public int GadaiBaru { get; set; }
    }

    public class LaporanHarianService
    {
        private readonly TransaksiDao _transaksiDao;
        private readonly GadaiDao _gadaiDao;
        private readonly PembayaranDao _pembayaranDao;
        private readonly DateTimeUtil _dt;

        public LaporanHarianService(TransaksiDao transaksiDao, GadaiDao gadaiDao, PembayaranDao pembayaranDao, DateTimeUtil dt)
        {
            _transaksiDao = transaksiDao;
            _gadaiDao = gadaiDao;
            _pembayaranDao = pembayaranDao;
            _dt = dt;
        }

        public LaporanHarianResult Execute(long tanggal)
        {
            var startDay = _dt.StartOfDay(tanggal);
            var endDay = _dt.EndOfDay(tanggal);

            var transaksi = _transaksiDao.GetByDateRange(startDay, endDay);
            var ringkasan = _transaksiDao.GetRingkasanByDateRange(startDay, endDay);
            // Payments and new pawns are fetched in full and then filtered in memory. Both bounds
            // are inclusive, so a row stamped exactly at startDay or endDay is counted.
            var pembayaran = _pembayaranDao.GetAll().FindAll(p => p.TglBayar >= startDay && p.TglBayar <= endDay);
            var gadaiBaru = _gadaiDao.GetAll().FindAll(g => g.TglGadai >= startDay && g.TglGadai <= endDay);

            return new LaporanHarianResult
            {
                Tanggal = tanggal,
                TotalTransaksi = transaksi.Count,
                Ringkasan = ringkasan,
                TotalPembayaran = LaporanHelper.TotalLong(pembayaran, p => p.JumlahBayar),
                GadaiBaru = gadaiBaru.Count
            };
        }
    }
}
