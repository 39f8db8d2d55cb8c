using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    /// <summary>
    /// Records the final auction price and marks the auction TERLAKSANA.
    /// </summary>
    public class ProsesLelangService
    {
        private readonly LelangDao _lelangDao;
        private readonly GadaiDao _gadaiDao;
        private readonly DateTimeUtil _dt;

        public ProsesLelangService(LelangDao lelangDao, GadaiDao gadaiDao, DateTimeUtil dt)
        {
            _lelangDao = lelangDao;
            _gadaiDao = gadaiDao;
            _dt = dt;
        }

        public Models.Lelang Execute(string idLelang, long hargaLelang)
        {
            var lelang = _lelangDao.GetById(idLelang)
                ?? throw new InvalidOperationException("Lelang tidak ditemukan");

            lelang.HargaLelang = hargaLelang;
            // Same 2% truncated fee as AjukanLelangService, recomputed from the new price.
            lelang.BiayaAdmin = (long)(hargaLelang * 0.02);
            lelang.Status = LelangStatus.TERLAKSANA;
            // TglLelang is overwritten with the time this runs.
            lelang.TglLelang = _dt.Now();
            _lelangDao.Update(lelang);

            return lelang;
        }
    }
}
