/*
 * Stores customer records, with the address split across five columns, in the NasabahEntity SQLite
 * table and reads them back through one positional mapper. Each call opens its own connection from
 * the shared context. Deleting first counts dependent rows in the pawn and loan tables and throws
 * if either has any, so callers must remove those rows before deleting the customer. Both the full
 * listing and the search return customers sorted by name.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using System.Collections.Generic;

namespace Lanlanex.WPF.Data.DAO
{
    public class NasabahDao
    {
        private readonly LanlanexContext _context;

        public NasabahDao(LanlanexContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Writes all eleven columns, including both timestamps, taking id, CreatedAt and UpdatedAt
        /// from the caller. model.Alamat must not be null, because its members are read directly.
        /// </summary>
        public void Insert(Nasabah model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"
                INSERT INTO NasabahEntity(id, nama, nik, noTelepon, alamatJalan, alamatKelurahan, alamatKecamatan, alamatKota, alamatProvinsi, createdAt, updatedAt)
                VALUES (@id, @nama, @nik, @noTelepon, @alamatJalan, @alamatKelurahan, @alamatKecamatan, @alamatKota, @alamatProvinsi, @createdAt, @updatedAt)";

            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@nama", model.Nama);
            cmd.Parameters.AddWithValue("@nik", model.Nik);
            cmd.Parameters.AddWithValue("@noTelepon", model.NoTelepon);
            cmd.Parameters.AddWithValue("@alamatJalan", model.Alamat.Jalan);
            cmd.Parameters.AddWithValue("@alamatKelurahan", model.Alamat.Kelurahan);
            cmd.Parameters.AddWithValue("@alamatKecamatan", model.Alamat.Kecamatan);
            cmd.Parameters.AddWithValue("@alamatKota", model.Alamat.Kota);
            cmd.Parameters.AddWithValue("@alamatProvinsi", model.Alamat.Provinsi);
            cmd.Parameters.AddWithValue("@createdAt", model.CreatedAt);
            cmd.Parameters.AddWithValue("@updatedAt", model.UpdatedAt);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Leaves createdAt untouched so the original creation time survives edits, and takes only
        /// updatedAt from the model. If no row has the id, nothing changes and no error is raised.
        /// </summary>
        public void Update(Nasabah model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"
                UPDATE NasabahEntity SET nama=@nama, nik=@nik, noTelepon=@noTelepon,
                    alamatJalan=@alamatJalan, alamatKelurahan=@alamatKelurahan,
                    alamatKecamatan=@alamatKecamatan, alamatKota=@alamatKota,
                    alamatProvinsi=@alamatProvinsi, updatedAt=@updatedAt
                WHERE id=@id";

            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@nama", model.Nama);
            cmd.Parameters.AddWithValue("@nik", model.Nik);
            cmd.Parameters.AddWithValue("@noTelepon", model.NoTelepon);
            cmd.Parameters.AddWithValue("@alamatJalan", model.Alamat.Jalan);
            cmd.Parameters.AddWithValue("@alamatKelurahan", model.Alamat.Kelurahan);
            cmd.Parameters.AddWithValue("@alamatKecamatan", model.Alamat.Kecamatan);
            cmd.Parameters.AddWithValue("@alamatKota", model.Alamat.Kota);
            cmd.Parameters.AddWithValue("@alamatProvinsi", model.Alamat.Provinsi);
            cmd.Parameters.AddWithValue("@updatedAt", model.UpdatedAt);
            cmd.ExecuteNonQuery();
        }

        public void Delete(string id)
        {
            // All three statements in this method run on this one connection.
            using var conn = _context.CreateConnection();

            // 🔒 Check FK references before deleting
            using var countCmd = conn.CreateCommand();
            countCmd.CommandText = "SELECT COUNT(*) FROM GadaiEntity WHERE idNasabah=@id";
            countCmd.Parameters.AddWithValue("@id", id);
            // COUNT(*) always returns a single integer row, which SQLite hands back as a 64-bit
            // value, so the cast to long holds; the ?? 0L only covers a null result.
            var gadaiCount = (long)(countCmd.ExecuteScalar() ?? 0L);
            // Throws before anything is deleted; for example, a customer with 2 pawn rows gets a
            // message reporting 2, and the customer row stays.
            if (gadaiCount > 0)
            {
                throw new System.InvalidOperationException(
                    $"Nasabah ini masih memiliki {gadaiCount} data gadai. Hapus data gadai terlebih dahulu.");
            }

            // Reuses the same command and its bound @id parameter, changing only the SQL text, so
            // the id does not need to be bound again.
            countCmd.CommandText = "SELECT COUNT(*) FROM PinjamanEntity WHERE idNasabah=@id";
            var pinjamanCount = (long)(countCmd.ExecuteScalar() ?? 0L);
            if (pinjamanCount > 0)
            {
                throw new System.InvalidOperationException(
                    $"Nasabah ini masih memiliki {pinjamanCount} data pinjaman. Hapus data pinjaman terlebih dahulu.");
            }

            // Safe to delete - no FK constraint violation
            using var cmd = conn.CreateCommand();
            // Removes at most the matching row; an unknown id deletes nothing and raises no error.
            cmd.CommandText = "DELETE FROM NasabahEntity WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", id);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns null when no customer has this id.
        /// </summary>
        public Nasabah? GetById(string id)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, nama, nik, noTelepon, alamatJalan, alamatKelurahan, alamatKecamatan, alamatKota, alamatProvinsi, createdAt, updatedAt FROM NasabahEntity WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", id);
            using var reader = cmd.ExecuteReader();
            return reader.Read() ? MapToModel(reader) : null;
        }

        public List<Nasabah> GetAll()
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, nama, nik, noTelepon, alamatJalan, alamatKelurahan, alamatKecamatan, alamatKota, alamatProvinsi, createdAt, updatedAt FROM NasabahEntity ORDER BY nama ASC";
            using var reader = cmd.ExecuteReader();
            var nasabahs = new List<Nasabah>();
            while (reader.Read())
            {
                nasabahs.Add(MapToModel(reader));
            }
            return nasabahs;
        }

        /// <summary>
        /// Matches the text anywhere in the name, NIK or phone number. The input is wrapped in % on
        /// both sides, so "an" becomes "%an%" and matches any name containing "an". Any % or _ the
        /// user types also acts as a LIKE wildcard, and SQLite's default LIKE ignores ASCII letter
        /// case.
        /// </summary>
        public List<Nasabah> Search(string query)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"
                SELECT id, nama, nik, noTelepon, alamatJalan, alamatKelurahan, alamatKecamatan, alamatKota, alamatProvinsi, createdAt, updatedAt
                FROM NasabahEntity
                WHERE nama LIKE @q OR nik LIKE @q OR noTelepon LIKE @q
                ORDER BY nama ASC";
            cmd.Parameters.AddWithValue("@q", $"%{query}%");

            using var reader = cmd.ExecuteReader();
            var list = new List<Nasabah>();
            while (reader.Read())
            {
                list.Add(MapToModel(reader));
            }
            return list;
        }

        /// <summary>
        /// Reads columns by position, in the order every SELECT in this class uses. The five
        /// address columns may be NULL and become empty strings, while a NULL id, name, NIK, phone
        /// or timestamp throws.
        /// </summary>
        private static Nasabah MapToModel(Microsoft.Data.Sqlite.SqliteDataReader r) => new()
        {
            Id = r.GetString(0),
            Nama = r.GetString(1),
            Nik = r.GetString(2),
            NoTelepon = r.GetString(3),
            Alamat = new Alamat
            {
                Jalan = r.IsDBNull(4) ? string.Empty : r.GetString(4),
                Kelurahan = r.IsDBNull(5) ? string.Empty : r.GetString(5),
                Kecamatan = r.IsDBNull(6) ? string.Empty : r.GetString(6),
                Kota = r.IsDBNull(7) ? string.Empty : r.GetString(7),
                Provinsi = r.IsDBNull(8) ? string.Empty : r.GetString(8)
            },
            CreatedAt = r.GetInt64(9),
            UpdatedAt = r.GetInt64(10)
        };
    }
}
