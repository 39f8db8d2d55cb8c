/*
 * Updates a stored customer: it loads the record by id, copies the editable fields from the
 * supplied object onto it, stamps UpdatedAt and writes it back.
 */
using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    public class EditNasabahService
    {
        private readonly NasabahDao _nasabahDao;
        private readonly DateTimeUtil _dt;

        public EditNasabahService(NasabahDao nasabahDao, DateTimeUtil dt)
        {
            _nasabahDao = nasabahDao;
            _dt = dt;
        }

        public Nasabah Execute(string id, Nasabah data)
        {
            // The id argument picks the record, and only the four fields below are taken from
            // data, so its Id and CreatedAt are ignored and the stored creation time is kept.
            var existing = _nasabahDao.GetById(id) ?? throw new InvalidOperationException("Nasabah tidak ditemukan");
            
            existing.Nama = data.Nama;
            existing.Nik = data.Nik;
            existing.NoTelepon = data.NoTelepon;
            existing.Alamat = data.Alamat;
            existing.UpdatedAt = _dt.Now();
            
            _nasabahDao.Update(existing);
            return existing;
        }
    }
}
