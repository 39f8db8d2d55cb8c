/*
 * Stores auction records in the LelangEntity SQLite table and reads them back, either as plain
 * rows or joined with the pawn, customer and item tables for display. Every method opens its own
 * connection from the shared context, runs one parameterised statement, and disposes the reader,
 * command and connection on return, so no connection state carries over between calls. The status
 * enum is stored as its member-name string: writes use ToString() and reads convert it back with
 * Enum.Parse.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using System.Collections.Generic;

namespace Lanlanex.WPF.Data.DAO
{
    public class LelangDao
    {
        /// <summary>
        /// Supplies a fresh connection for each call; the DAO never holds an open connection of its
        /// own.
        /// </summary>
        private readonly LanlanexContext _context;
        public LelangDao(LanlanexContext context) { _context = context; }

        /// <summary>
        /// The id is not generated here, so the caller must fill model.Id before calling; all seven
        /// columns are written from the model.
        /// </summary>
        public void Insert(Lelang model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText=@"INSERT INTO LelangEntity(id, idGadai, tglLelang, hargaLelang, biayaAdmin, status, keterangan) VALUES (@id, @idGadai, @tglLelang, @hargaLelang, @biayaAdmin, @status, @keterangan)";
            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@idGadai", model.IdGadai);
            cmd.Parameters.AddWithValue("@tglLelang", model.TglLelang);
            cmd.Parameters.AddWithValue("@hargaLelang", model.HargaLelang);
            cmd.Parameters.AddWithValue("@biayaAdmin", model.BiayaAdmin);
            // The member name is what gets stored, so renaming an enum member makes rows saved
            // under the old name fail to parse on read.
            cmd.Parameters.AddWithValue("@status", model.Status.ToString());
            cmd.Parameters.AddWithValue("@keterangan", model.Keterangan);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Overwrites every column except id for the row whose id matches. If no row matches,
        /// nothing changes and no error is raised, because the affected-row count from
        /// ExecuteNonQuery is ignored.
        /// </summary>
        public void Update(Lelang model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText=@"UPDATE LelangEntity SET idGadai=@idGadai, tglLelang=@tglLelang, hargaLelang=@hargaLelang, biayaAdmin=@biayaAdmin, status=@status, keterangan=@keterangan WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@idGadai", model.IdGadai);
            cmd.Parameters.AddWithValue("@tglLelang", model.TglLelang);
            cmd.Parameters.AddWithValue("@hargaLelang", model.HargaLelang);
            cmd.Parameters.AddWithValue("@biayaAdmin", model.BiayaAdmin);
            cmd.Parameters.AddWithValue("@status", model.Status.ToString());
            cmd.Parameters.AddWithValue("@keterangan", model.Keterangan);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Returns null when no row has this id; otherwise the first row read is mapped.
        /// </summary>
        public Lelang? GetById(string id)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText=@"SELECT id, idGadai, tglLelang, hargaLelang, biayaAdmin, status, keterangan FROM LelangEntity WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", id);
            // The reader is declared after the connection and command, so it is disposed first
            // when the method exits.
            using var reader = cmd.ExecuteReader();
            return reader.Read() ? MapToModel(reader) : null;
        }

        /// <summary>
        /// Returns an empty list, not null, when the pawn has no auctions; rows come back in no set
        /// order because the query has no ORDER BY.
        /// </summary>
        public List<Lelang> GetByGadai(string idGadai)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText=@"SELECT id, idGadai, tglLelang, hargaLelang, biayaAdmin, status, keterangan FROM LelangEntity WHERE idGadai=@idGadai";
            cmd.Parameters.AddWithValue("@idGadai", idGadai);
            using var reader = cmd.ExecuteReader();
            var lelangs = new List<Lelang>();
            while (reader.Read())
            {
                lelangs.Add(MapToModel(reader));
            }
            return lelangs;
        }

        public List<Lelang> GetAll()
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, idGadai, tglLelang, hargaLelang, biayaAdmin, status, keterangan FROM LelangEntity";
            using var reader = cmd.ExecuteReader();
            var result = new List<Lelang>();
            while (reader.Read())
            {
                result.Add(MapToModel(reader));
            }
            return result;
        }

        /// <summary>
        /// Links each auction to its pawn, then to that pawn's customer and item. The joins are
        /// inner joins, so an auction whose pawn, customer or item row is missing is left out of
        /// the result. Rows are ordered with the latest tglLelang first.
        /// </summary>
        public List<LelangWithDetails> GetAllWithDetails()
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"
                SELECT l.id, l.idGadai, g.nomorBon, n.nama AS nasabahNama,
                    b.nama AS barangNama, l.hargaLelang, l.biayaAdmin,
                    l.status, l.tglLelang, l.keterangan
                FROM LelangEntity l
                JOIN GadaiEntity g ON g.id = l.idGadai
                JOIN NasabahEntity n ON n.id = g.idNasabah
                JOIN BarangEntity b ON b.id = g.idBarang
                ORDER BY l.tglLelang DESC";
            using var reader = cmd.ExecuteReader();
            var result = new List<LelangWithDetails>();
            while (reader.Read())
            {
                // Column positions here follow this query's own SELECT list, not MapToModel's; for
                // example, status is index 7 here but index 5 there. NoLelang is filled from the
                // same id column as Id.
                result.Add(new LelangWithDetails
                {
                    Id = reader.GetString(0),
                    NoLelang = reader.GetString(0),
                    IdGadai = reader.GetString(1),
                    NomorBon = reader.GetString(2),
                    NasabahNama = reader.GetString(3),
                    BarangNama = reader.GetString(4),
                    HargaLelang = reader.GetInt64(5),
                    BiayaAdmin = reader.GetInt64(6),
                    Status = System.Enum.Parse<LelangStatus>(reader.GetString(7)),
                    TglLelang = reader.GetInt64(8),
                    Keterangan = reader.IsDBNull(9) ? string.Empty : reader.GetString(9)
                });
            }
            return result;
        }

        /// <summary>
        /// Reads columns by position in the order id, idGadai, tglLelang, hargaLelang, biayaAdmin,
        /// status, keterangan, which every SELECT above except the joined one uses. Only keterangan
        /// may be NULL, and it becomes an empty string; a NULL in any other column, or status text
        /// that is not a LelangStatus member name, throws.
        /// </summary>
        private static Lelang MapToModel(Microsoft.Data.Sqlite.SqliteDataReader r) => new()
        {
            Id = r.GetString(0),
            IdGadai = r.GetString(1),
            TglLelang = r.GetInt64(2),
            HargaLelang = r.GetInt64(3),
            BiayaAdmin = r.GetInt64(4),
            Status = System.Enum.Parse<LelangStatus>(r.GetString(5)),
            Keterangan = r.IsDBNull(6) ? string.Empty : r.GetString(6)
        };
    }
}
