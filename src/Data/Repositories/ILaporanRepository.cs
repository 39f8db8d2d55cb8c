/*
 * Declares the asynchronous report reads: one DashboardData snapshot and per-kind transaction
 * totals for a time range.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Data.Repositories
{
    public interface ILaporanRepository
    {
        Task<DashboardData> GetDashboard();
        Task<List<RingkasanTransaksi>> GetTotalByDateRange(long start, long end);
    }
}
