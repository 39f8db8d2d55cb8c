/*
 * Declares asynchronous create, update, delete, fetch-by-id, list and text search operations for
 * Nasabah records; the GetById result may be null.
 */
using Lanlanex.WPF.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface INasabahRepository
    {
        Task Insert(Nasabah nasabah);
        Task Update(Nasabah nasabah);
        Task Delete(string id);
        Task<Nasabah?> GetById(string id);
        Task<List<Nasabah>> GetAll();
        Task<List<Nasabah>> Search(string query);
    }
}
