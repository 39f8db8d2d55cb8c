/*
 * Searches customers by passing the query unchanged to NasabahDao.Search and returning its list;
 * the matching rules belong to the DAO.
 */
using System.Collections.Generic;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    public class CariNasabahService
    {
        private readonly NasabahDao _nasabahDao;

        public CariNasabahService(NasabahDao nasabahDao) => _nasabahDao = nasabahDao;

        public List<Nasabah> Execute(string query) => _nasabahDao.Search(query);
    }
}
