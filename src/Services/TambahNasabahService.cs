/*
 * Creates a customer. It requires non-blank Nama and Nik, fills in a new id from IdGenerator with
 * "NSB" and the timestamps, and inserts the record.
 */
using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    public class TambahNasabahService
    {
        private readonly NasabahDao _nasabahDao;
        private readonly IdGenerator _idGen;
        private readonly DateTimeUtil _dt;

        public TambahNasabahService(NasabahDao nasabahDao, IdGenerator idGen, DateTimeUtil dt)
        {
            _nasabahDao = nasabahDao;
            _idGen = idGen;
            _dt = dt;
        }

        public Nasabah Execute(Nasabah data)
        {
            // Whitespace-only values count as blank and throw ArgumentException before anything is
            // written.
            if (string.IsNullOrWhiteSpace(data.Nama))
                throw new ArgumentException("Nama harus diisi");
            if (string.IsNullOrWhiteSpace(data.Nik))
                throw new ArgumentException("NIK harus diisi");

            var now = _dt.Now();
            // The passed object is modified and returned as the stored record, so any Id it
            // carried is replaced; CreatedAt and UpdatedAt share one clock reading and are equal.
            data.Id = _idGen.NewId("NSB");
            data.CreatedAt = now;
            data.UpdatedAt = now;
            _nasabahDao.Insert(data);
            return data;
        }
    }
}
