/*
 * Schedules an auction for a pawn. It loads the gadai and accepts it only while its status is
 * AKTIF. It then inserts a new Lelang in DIJADWALKAN state and switches the gadai to DILELANG.
 * Because of that switch, a second call for the same gadai fails the status check.
 */
using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    public class AjukanLelangService
    {
        private readonly LelangDao _lelangDao;
        private readonly GadaiDao _gadaiDao;
        private readonly IdGenerator _idGen;
        private readonly DateTimeUtil _dt;

        public AjukanLelangService(
            LelangDao lelangDao,
            GadaiDao gadaiDao,
            IdGenerator idGen,
            DateTimeUtil dt)
        {
            _lelangDao = lelangDao;
            _gadaiDao = gadaiDao;
            _idGen = idGen;
            _dt = dt;
        }

        public Lelang Execute(string idGadai, long hargaLelang, string keterangan)
        {
            var gadai = _gadaiDao.GetById(idGadai)
                ?? throw new InvalidOperationException("Gadai tidak ditemukan");

            // Any other status, including DIPERPANJANG, is rejected before anything is written.
            if (gadai.Status != GadaiStatus.AKTIF)
                throw new InvalidOperationException("Hanya gadai AKTIF yang bisa dilelang");

            // BiayaAdmin is cut down by the long cast: a price of 1,000,000 gives 20,000, and 999
            // gives 19.
            var lelang = new Lelang
            {
                Id = _idGen.NewId("LLG"),
                IdGadai = idGadai,
                TglLelang = _dt.Now(),
                HargaLelang = hargaLelang,
                BiayaAdmin = (long)(hargaLelang * 0.02), // 2% admin
                Status = LelangStatus.DIJADWALKAN,
                Keterangan = keterangan
            };
            _lelangDao.Insert(lelang);

            // The gadai status changes only after the Lelang row is inserted, in a separate DAO
            // call.
            _gadaiDao.UpdateStatus(idGadai, GadaiStatus.DILELANG);

            return lelang;
        }
    }
}
