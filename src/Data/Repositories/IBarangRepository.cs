/*
 * Declares the asynchronous operations on Barang records: insert, update, delete, fetch by id,
 * list all and search, plus reading and appending TaksirHistory entries for one Barang.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface IBarangRepository
    {
        Task Insert(Barang barang);
        Task Update(Barang barang);
        Task Delete(string id);
        Task<Barang?> GetById(string id);
        Task<List<Barang>> GetAll();
        Task<List<Barang>> Search(string query);
        Task<List<TaksirHistory>> GetTaksirHistory(string idBarang);
        Task CatatTaksirHistory(TaksirHistory history);
    }
}
