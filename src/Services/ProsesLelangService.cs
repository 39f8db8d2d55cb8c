/*
 * Finalizes a scheduled auction by id. The stored price, admin fee and date are replaced with the
 * final values and saved, and then CatatTransaksiService records the sale against the auction's
 * gadai id. A missing auction throws InvalidOperationException before anything is written.
 */
using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    /// <summary>
    /// Records the final auction price, marks the auction TERLAKSANA and logs the sale as a LELANG
    /// transaction.
    /// </summary>
    public class ProsesLelangService
    {
        private readonly LelangDao _lelangDao;
        private readonly GadaiDao _gadaiDao;
        private readonly DateTimeUtil _dt;
        private readonly CatatTransaksiService _catatTransaksi;

        public ProsesLelangService(LelangDao lelangDao, GadaiDao gadaiDao, DateTimeUtil dt, CatatTransaksiService catatTransaksi)
        {
            _lelangDao = lelangDao;
            _gadaiDao = gadaiDao;
            _dt = dt;
            _catatTransaksi = catatTransaksi;
        }

        /// <summary>
        /// Any current status is accepted, and each call overwrites the record and records another
        /// transaction.
        /// </summary>
        public Models.Lelang Execute(string idLelang, long hargaLelang)
        {
            var lelang = _lelangDao.GetById(idLelang)
                ?? throw new InvalidOperationException("Lelang tidak ditemukan");

            lelang.HargaLelang = hargaLelang;
            // The fee is recomputed from the final price at 2%, truncated: 750,000 gives 15,000.
            lelang.BiayaAdmin = (long)(hargaLelang * 0.02);
            lelang.Status = LelangStatus.TERLAKSANA;
            // TglLelang becomes the moment of processing, replacing the time set when the auction
            // was scheduled.
            lelang.TglLelang = _dt.Now();
            _lelangDao.Update(lelang);
            _catatTransaksi.Execute(lelang.IdGadai, TransaksiJenis.LELANG, hargaLelang, "Lelang terlaksana");

            return lelang;
        }
    }
}
