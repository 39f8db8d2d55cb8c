/*
 * Reads and writes transaction rows in the TransaksiEntity SQLite table. Each public method opens
 * its own connection from the shared context, builds a parameterized command, and disposes both
 * when it returns. The list queries pass their command to ReadList, which maps each row into a
 * Transaksi. The transaction kind is stored as its enum name and parsed back with Enum.Parse, so
 * stored text and TransaksiJenis members must match. Timestamps are plain long values compared
 * numerically.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Data.DAO
{
    public class TransaksiDao
    {
        private readonly LanlanexContext _context;

        public TransaksiDao(LanlanexContext context)
        {
            _context = context;
        }

        public void Insert(Transaksi model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"INSERT INTO TransaksiEntity(id, idGadai, jenis, jumlah, keterangan, createdAt)
                                VALUES (@id, @idGadai, @jenis, @jumlah, @keterangan, @createdAt)";
            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@idGadai", model.IdGadai);
            // Stored as the member name, such as BAYAR, which is the text the delete filter and
            // both readers rely on.
            cmd.Parameters.AddWithValue("@jenis", model.Jenis.ToString());
            cmd.Parameters.AddWithValue("@jumlah", model.Jumlah);
            cmd.Parameters.AddWithValue("@keterangan", model.Keterangan);
            cmd.Parameters.AddWithValue("@createdAt", model.CreatedAt);
            cmd.ExecuteNonQuery();
        }

        public List<Transaksi> GetByGadai(string idGadai)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, idGadai, jenis, jumlah, keterangan, createdAt
                                FROM TransaksiEntity WHERE idGadai=@idGadai
                                ORDER BY createdAt DESC";
            cmd.Parameters.AddWithValue("@idGadai", idGadai);
            // ReadList consumes every row before returning, so the connection is still open while
            // it reads and is disposed only afterwards.
            return ReadList(cmd);
        }

        public List<Transaksi> GetByDateRange(long start, long end)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, idGadai, jenis, jumlah, keterangan, createdAt
                                FROM TransaksiEntity WHERE createdAt BETWEEN @start AND @end
                                ORDER BY createdAt DESC";
            // BETWEEN includes both ends, so with start 100 and end 200 a row at exactly 200 is
            // returned.
            cmd.Parameters.AddWithValue("@start", start);
            cmd.Parameters.AddWithValue("@end", end);
            return ReadList(cmd);
        }

        public List<Transaksi> GetAll()
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, idGadai, jenis, jumlah, keterangan, createdAt
                                FROM TransaksiEntity ORDER BY createdAt DESC";
            return ReadList(cmd);
        }

        /// <summary>
        /// Produces one summary per kind that has rows in the range; a kind with no rows is absent
        /// from the list rather than present with zero.
        /// </summary>
        public List<RingkasanTransaksi> GetRingkasanByDateRange(long start, long end)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT jenis, COUNT(*) as cnt, SUM(jumlah) as total
                                FROM TransaksiEntity WHERE createdAt BETWEEN @start AND @end
                                GROUP BY jenis";
            cmd.Parameters.AddWithValue("@start", start);
            cmd.Parameters.AddWithValue("@end", end);
            using var reader = cmd.ExecuteReader();
            var list = new List<RingkasanTransaksi>();
            while (reader.Read())
                list.Add(new RingkasanTransaksi
                {
                    Jenis = Enum.Parse<TransaksiJenis>(reader.GetString(0)),
                    Count = reader.GetInt32(1),
                    Total = reader.GetInt64(2)
                });
            return list;
        }

        /// <summary>
        /// Every SELECT passed here must list its columns in the order read below. A null
        /// keterangan becomes an empty string, while the other columns are read with no null check.
        /// </summary>
        private static List<Transaksi> ReadList(SqliteCommand cmd)
        {
            using var reader = cmd.ExecuteReader();
            var list = new List<Transaksi>();
            while (reader.Read())
                list.Add(new Transaksi
                {
                    Id = reader.GetString(0),
                    IdGadai = reader.GetString(1),
                    Jenis = Enum.Parse<TransaksiJenis>(reader.GetString(2)),
                    Jumlah = reader.GetInt64(3),
                    Keterangan = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
                    CreatedAt = reader.GetInt64(5)
                });
            return list;
        }

        /// <summary>
        /// Deletes all BAYAR rows for this gadai whose amount is exactly jumlah, so two payments of
        /// the same amount are both removed.
        /// </summary>
        public void DeleteByGadaiAndAmount(string idGadai, long jumlah)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = "DELETE FROM TransaksiEntity WHERE idGadai=@idGadai AND jumlah=@jumlah AND jenis='BAYAR'";
            cmd.Parameters.AddWithValue("@idGadai", idGadai);
            cmd.Parameters.AddWithValue("@jumlah", jumlah);
            cmd.ExecuteNonQuery();
        }
    }
}
