using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    /// <summary>
    /// Records a new appraisal: the old and new prices go to the item's taksir history, and the new
    /// prices to the item itself.
    /// </summary>
    public class TaksirBarangService
    {
        private readonly BarangDao _barangDao;
        private readonly TaksirHistoryDao _historyDao;
        private readonly IdGenerator _idGen;
        private readonly DateTimeUtil _dt;

        public TaksirBarangService(BarangDao barangDao, TaksirHistoryDao historyDao, IdGenerator idGen, DateTimeUtil dt)
        {
            _barangDao = barangDao;
            _historyDao = historyDao;
            _idGen = idGen;
            _dt = dt;
        }

        public Barang Execute(string idBarang, long hargaPasarBaru, long hargaTaksirBaru, string keterangan = "Taksir ulang")
        {
            if (hargaPasarBaru <= 0)
                throw new ArgumentException("Harga pasar harus > 0");
            var barang = _barangDao.GetById(idBarang) ?? throw new InvalidOperationException("Barang tidak ditemukan");

            // The old prices are taken from the stored row before it is overwritten.
            _historyDao.Insert(new TaksirHistory
            {
                Id = _idGen.NewId("TKS"),
                IdBarang = idBarang,
                HargaPasarLama = barang.NilaiTaksir.HargaPasar,
                HargaPasarBaru = hargaPasarBaru,
                HargaTaksirLama = barang.NilaiTaksir.HargaTaksir,
                HargaTaksirBaru = hargaTaksirBaru,
                Keterangan = keterangan,
                CreatedAt = _dt.Now()
            });

            barang.NilaiTaksir.HargaPasar = hargaPasarBaru;
            barang.NilaiTaksir.HargaTaksir = hargaTaksirBaru;
            _barangDao.Update(barang);
            return barang;
        }
    }
}
