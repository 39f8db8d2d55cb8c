using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    /// <summary>
    /// Overwrites an item's editable fields. Changed prices go through TaksirBarangService, so every
    /// price change is kept in the taksir history.
    /// </summary>
    public class EditBarangService
    {
        private readonly BarangDao _barangDao;
        private readonly TaksirBarangService _taksir;

        public EditBarangService(BarangDao barangDao, TaksirBarangService taksir)
        {
            _barangDao = barangDao;
            _taksir = taksir;
        }

        public Barang Execute(string id, Barang data)
        {
            // Validation runs before anything is written.
            if (string.IsNullOrWhiteSpace(data.Nama))
                throw new ArgumentException("Nama barang harus diisi");
            if (data.NilaiTaksir.HargaPasar <= 0)
                throw new ArgumentException("Harga pasar harus > 0");
            var existing = _barangDao.GetById(id) ?? throw new InvalidOperationException("Barang tidak ditemukan");

            existing.Nama = data.Nama;
            existing.Kategori = data.Kategori;
            existing.Deskripsi = data.Deskripsi;
            existing.NilaiTaksir.Kondisi = data.NilaiTaksir.Kondisi;
            existing.NilaiTaksir.Catatan = data.NilaiTaksir.Catatan;
            // The stored prices are written back unchanged here; new ones are written by the
            // appraisal below.
            _barangDao.Update(existing);

            if (data.NilaiTaksir.HargaPasar != existing.NilaiTaksir.HargaPasar
                || data.NilaiTaksir.HargaTaksir != existing.NilaiTaksir.HargaTaksir)
                existing = _taksir.Execute(id, data.NilaiTaksir.HargaPasar, data.NilaiTaksir.HargaTaksir);
            return existing;
        }
    }
}
