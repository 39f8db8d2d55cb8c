/*
 * Deletes a customer by id through NasabahDao.Delete; the handling of an unknown id is left to the
 * DAO.
 */
using Lanlanex.WPF.Data.DAO;

namespace Lanlanex.WPF.Services
{
    public class HapusNasabahService
    {
        private readonly NasabahDao _nasabahDao;
        
        public HapusNasabahService(NasabahDao nasabahDao) => _nasabahDao = nasabahDao;

        public void Execute(string id)
        {
            _nasabahDao.Delete(id);
        }
    }
}
