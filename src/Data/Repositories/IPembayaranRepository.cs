/*
 * Declares asynchronous storage for Pembayaran records: insert one, list those of a Gadai, or list
 * all; no update or delete.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface IPembayaranRepository
    {
        Task Insert(Pembayaran pembayaran);
        Task<List<Pembayaran>> GetByGadai(string idGadai);
        Task<List<Pembayaran>> GetAll();
    }
}
