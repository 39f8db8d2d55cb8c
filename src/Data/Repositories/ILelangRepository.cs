/*
 * Declares asynchronous storage for Lelang records: insert, update, fetch by id, and list per
 * Gadai or all; no delete is declared.
 */
using Lanlanex.WPF.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface ILelangRepository
    {
        Task Insert(Lelang lelang);
        Task Update(Lelang lelang);
        Task<Lelang?> GetById(string id);
        Task<List<Lelang>> GetByGadai(string idGadai);
        Task<List<Lelang>> GetAll();
    }
}
