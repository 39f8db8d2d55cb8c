/*
 * Supplies the customer list for a report by returning NasabahDao.GetAll as is, the same call
 * DaftarNasabahService makes.
 */
using System.Collections.Generic;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    public class DaftarNasabahReportService
    {
        private readonly NasabahDao _nasabahDao;
        
        public DaftarNasabahReportService(NasabahDao nasabahDao) => _nasabahDao = nasabahDao;

        public List<Nasabah> Execute() => _nasabahDao.GetAll();
    }
}
