/*
 * Builds a monthly summary. It turns year and month into a UTC millisecond range, then filters
 * complete lists loaded from the DAOs in memory. From these it totals new loans by TglGadai and
 * payments by TglBayar, and counts gadai with LUNAS status whose TglPelunasan falls in the range.
 * The result carries the three figures plus a month/year label.
 */
using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    public class LaporanBulananService
    {
        private readonly TransaksiDao _transaksiDao;
        private readonly PembayaranDao _pembayaranDao;
        private readonly GadaiDao _gadaiDao;
        private readonly DateTimeUtil _dt;

        public LaporanBulananService(
            TransaksiDao transaksiDao,
            PembayaranDao pembayaranDao,
            GadaiDao gadaiDao,
            DateTimeUtil dt)
        {
            _transaksiDao = transaksiDao;
            _pembayaranDao = pembayaranDao;
            _gadaiDao = gadaiDao;
            _dt = dt;
        }

        public LaporanBulananResult Execute(int tahun, int bulan)
        {
            // Both bounds are UTC and inclusive, from the first millisecond of day 1 to
            // 23:59:59.999 of the last day, which DateTime.DaysInMonth gives as 28 or 29 for
            // February; a bulan outside 1 to 12 throws ArgumentOutOfRangeException here.
            var startMonth = new DateTimeOffset(tahun, bulan, 1, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
            var endMonth = new DateTimeOffset(tahun, bulan, DateTime.DaysInMonth(tahun, bulan), 23, 59, 59, 999, TimeSpan.Zero).ToUnixTimeMilliseconds();

            // Pinjaman baru
            var totalPinjamanBaru = LaporanHelper.TotalLong(
                _gadaiDao.GetAll().FindAll(g => g.TglGadai >= startMonth && g.TglGadai <= endMonth),
                g => g.JumlahPinjaman);

            // Pembayaran masuk
            var totalPembayaran = LaporanHelper.TotalLong(
                _pembayaranDao.GetAll().FindAll(p => p.TglBayar >= startMonth && p.TglBayar <= endMonth),
                p => p.JumlahBayar);

            // Gadai lunas
            var totalLunas = _gadaiDao.GetAll()
                .FindAll(g => g.Status == GadaiStatus.LUNAS && g.TglPelunasan >= startMonth && g.TglPelunasan <= endMonth)
                .Count;

            // Periode pads the month to two digits, so bulan 3 becomes "03/" followed by the year.
            return new LaporanBulananResult
            {
                Periode = $"{bulan:D2}/{tahun}",
                TotalPinjamanBaru = totalPinjamanBaru,
                TotalPembayaran = totalPembayaran,
                TotalLunas = totalLunas
            };
        }
    }

    /// <summary>
    /// Result holder; Periode starts as an empty string, so it is not null even when never set.
    /// </summary>
    public class LaporanBulananResult
    {
        public string Periode { get; set; } = string.Empty;
        public long TotalPinjamanBaru { get; set; }
        public long TotalPembayaran { get; set; }
        public int TotalLunas { get; set; }
    }
}
