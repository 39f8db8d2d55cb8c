/*
 * Lists pawns with their details by returning GadaiDao.GetAktifWithDetails unchanged, adding no
 * filtering or sorting of its own.
 */
using System.Collections.Generic;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    public class DaftarBarangGadaianService
    {
        private readonly GadaiDao _gadaiDao;
        
        public DaftarBarangGadaianService(GadaiDao gadaiDao) => _gadaiDao = gadaiDao;

        public List<GadaiWithDetails> Execute() => _gadaiDao.GetAktifWithDetails();
    }
}
