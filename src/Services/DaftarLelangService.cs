/*
 * Reads auctions for display, either all of them or those of one gadai id, by forwarding each call
 * straight to the matching LelangDao method.
 */
using System.Collections.Generic;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    public class DaftarLelangService
    {
        private readonly LelangDao _lelangDao;

        public DaftarLelangService(LelangDao lelangDao) => _lelangDao = lelangDao;

        public List<Lelang> GetAll() => _lelangDao.GetAll();

        public List<Lelang> GetByGadai(string idGadai) => _lelangDao.GetByGadai(idGadai);
    }
}
