/*
 * Adds a new item. Execute checks the name and a positive market price, then gives the item a
 * fresh id with prefix BRG and inserts it through BarangDao.
 */
using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    /// <summary>
    /// Registers a new item with its first appraisal after checking the required fields.
    /// </summary>
    public class TambahBarangService
    {
        private readonly BarangDao _barangDao;
        private readonly IdGenerator _idGen;

        public TambahBarangService(BarangDao barangDao, IdGenerator idGen)
        {
            _barangDao = barangDao;
            _idGen = idGen;
        }

        public Barang Execute(Barang data)
        {
            if (string.IsNullOrWhiteSpace(data.Nama))
                throw new ArgumentException("Nama barang harus diisi");
            if (data.NilaiTaksir.HargaPasar <= 0)
                throw new ArgumentException("Harga pasar harus > 0");

            // The id is written onto the caller's own object, which is then inserted and returned,
            // so any Id the caller had set is overwritten.
            data.Id = _idGen.NewId("BRG");
            _barangDao.Insert(data);
            return data;
        }
    }
}
