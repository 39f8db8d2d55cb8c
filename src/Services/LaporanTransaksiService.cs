/*
 * Read-only report queries that pass the start and end bounds straight to TransaksiDao, returning
 * either the transactions themselves or RingkasanTransaksi summaries for the same range.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Services;

public class LaporanTransaksiService
{
    private readonly TransaksiDao _transaksiDao;

    public LaporanTransaksiService(TransaksiDao transaksiDao)
    {
        _transaksiDao = transaksiDao;
    }

    public List<Models.Transaksi> GetByDateRange(long start, long end)
    {
        return _transaksiDao.GetByDateRange(start, end);
    }

    public List<RingkasanTransaksi> GetRingkasan(long start, long end)
    {
        return _transaksiDao.GetRingkasanByDateRange(start, end);
    }
}
