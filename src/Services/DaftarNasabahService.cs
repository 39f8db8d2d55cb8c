/*
 * Returns every customer by forwarding to NasabahDao.GetAll, with no filtering, paging or ordering
 * added here.
 */
using System.Collections.Generic;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    public class DaftarNasabahService
    {
        private readonly NasabahDao _nasabahDao;

        public DaftarNasabahService(NasabahDao nasabahDao) => _nasabahDao = nasabahDao;

        public List<Nasabah> Execute() => _nasabahDao.GetAll();
    }
}
