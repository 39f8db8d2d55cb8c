/*
 * Records one ledger transaction linked to a pawn contract. Execute builds a Transaksi with a
 * "TRX" id from the shared IdGenerator and the current UTC time in epoch milliseconds, then
 * inserts it through TransaksiDao. Amounts and text are stored as given, without checks.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class CatatTransaksiService
{
    private readonly TransaksiDao _transaksiDao;
    private readonly IdGenerator _idGen;
    private readonly DateTimeUtil _dt;

    public CatatTransaksiService(TransaksiDao transaksiDao, IdGenerator idGen, DateTimeUtil dt)
    {
        _transaksiDao = transaksiDao;
        _idGen = idGen;
        _dt = dt;
    }

    public void Execute(string idGadai, TransaksiJenis jenis, long jumlah, string keterangan)
    {
        var item = new Models.Transaksi
        {
            Id = _idGen.NewId("TRX"),
            IdGadai = idGadai,
            Jenis = jenis,
            Jumlah = jumlah,
            Keterangan = keterangan,
            CreatedAt = _dt.Now()
        };

        _transaksiDao.Insert(item);
    }
}
