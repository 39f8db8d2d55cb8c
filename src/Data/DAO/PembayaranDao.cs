/*
 * Records payments against a pawn in the PembayaranEntity SQLite table, reads them back one at a
 * time, per pawn or all at once, and sums the amounts paid for one pawn. Each method opens and
 * disposes its own connection from the shared context. The status enum is saved as its member name
 * and parsed back on read.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using System.Collections.Generic;

namespace Lanlanex.WPF.Data.DAO
{
    public class PembayaranDao
    {
        private readonly LanlanexContext _context;
        public PembayaranDao(LanlanexContext context) { _context = context; }

        /// <summary>
        /// All seven columns are written from the model; id and tglBayar come from the caller and
        /// are not generated here.
        /// </summary>
        public void Insert(Pembayaran model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText=@"INSERT INTO PembayaranEntity(id, idGadai, jumlahBayar, denda, status, metodeBayar, tglBayar) VALUES (@id, @idGadai, @jumlahBayar, @denda, @status, @metodeBayar, @tglBayar)";
            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@idGadai", model.IdGadai);
            cmd.Parameters.AddWithValue("@jumlahBayar", model.JumlahBayar);
            cmd.Parameters.AddWithValue("@denda", model.Denda);
            cmd.Parameters.AddWithValue("@status", model.Status.ToString());
            cmd.Parameters.AddWithValue("@metodeBayar", model.MetodeBayar);
            cmd.Parameters.AddWithValue("@tglBayar", model.TglBayar);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Changes only the amount, fine and payment method. idGadai, status and tglBayar keep
        /// their stored values whatever the model holds, so this method cannot move a payment to
        /// another pawn or change its date or status.
        /// </summary>
        public void Update(Pembayaran model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText=@"UPDATE PembayaranEntity SET jumlahBayar=@jumlahBayar, denda=@denda, metodeBayar=@metodeBayar WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@jumlahBayar", model.JumlahBayar);
            cmd.Parameters.AddWithValue("@denda", model.Denda);
            cmd.Parameters.AddWithValue("@metodeBayar", model.MetodeBayar);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// Runs no dependent-row check, unlike the customer delete; an unknown id deletes nothing
        /// and raises no error.
        /// </summary>
        public void Delete(string id)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText="DELETE FROM PembayaranEntity WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", id);
            cmd.ExecuteNonQuery();
        }

        public Pembayaran? GetById(string id)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText=@"SELECT id, idGadai, jumlahBayar, denda, status, metodeBayar, tglBayar FROM PembayaranEntity WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", id);
            using var reader = cmd.ExecuteReader();
            return reader.Read() ? MapToModel(reader) : null;
        }

        /// <summary>
        /// Returns an empty list when the pawn has no payments; rows come in whatever order SQLite
        /// returns, since there is no ORDER BY.
        /// </summary>
        public List<Pembayaran> GetByGadai(string idGadai)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT id, idGadai, jumlahBayar, denda, status, metodeBayar, tglBayar FROM PembayaranEntity WHERE idGadai = @idGadai";
            cmd.Parameters.AddWithValue("@idGadai", idGadai);
            using var reader = cmd.ExecuteReader();
            var pembayaranList = new List<Pembayaran>();
            while (reader.Read())
            {
                pembayaranList.Add(MapToModel(reader));
            }
            return pembayaranList;
        }

        public List<Pembayaran> GetAll()
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, idGadai, jumlahBayar, denda, status, metodeBayar, tglBayar FROM PembayaranEntity";
            using var reader = cmd.ExecuteReader();
            var result = new List<Pembayaran>();
            while (reader.Read())
            {
                result.Add(MapToModel(reader));
            }
            return result;
        }

        /// <summary>
        /// Sums jumlahBayar only, not denda. COALESCE turns the NULL that SUM returns over zero
        /// rows into 0; for example, payments of 50000 and 25000 give 75000, and a pawn with no
        /// payments gives 0.
        /// </summary>
        public long GetTotalByGadai(string idGadai)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "SELECT COALESCE(SUM(jumlahBayar), 0) FROM PembayaranEntity WHERE idGadai = @idGadai";
            cmd.Parameters.AddWithValue("@idGadai", idGadai);
            return System.Convert.ToInt64(cmd.ExecuteScalar());
        }

        /// <summary>
        /// Column positions follow the shared SELECT list. Only metodeBayar may be NULL, and it
        /// becomes an empty string; status text that is not a PembayaranStatus member name makes
        /// Enum.Parse throw.
        /// </summary>
        private static Pembayaran MapToModel(Microsoft.Data.Sqlite.SqliteDataReader r) => new()
        {
            Id = r.GetString(0),
            IdGadai = r.GetString(1),
            JumlahBayar = r.GetInt64(2),
            Denda = r.GetInt64(3),
            Status = System.Enum.Parse<PembayaranStatus>(r.GetString(4)),
            MetodeBayar = r.IsDBNull(5) ? string.Empty : r.GetString(5),
            TglBayar = r.GetInt64(6)
        };
    }
}
