/*
 * Declares asynchronous access to Transaksi records with the same signatures as TransaksiDao's
 * methods except DeleteByGadaiAndAmount; range bounds are long timestamps.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface ITransaksiRepository
    {
        Task Insert(Transaksi transaksi);
        Task<List<Transaksi>> GetByGadai(string idGadai);
        Task<List<Transaksi>> GetByDateRange(long start, long end);
        Task<List<Transaksi>> GetAll();
        Task<List<RingkasanTransaksi>> GetRingkasanByDateRange(long start, long end);
    }
}
