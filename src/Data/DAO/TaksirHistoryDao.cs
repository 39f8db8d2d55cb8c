/*
 * Stores and lists history entries for an item's market and appraisal prices, each entry holding
 * the old and new value of both, a note and a creation time. Insert writes one entry per call.
 * GetByBarang returns an item's entries with the newest first.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Data.DAO;

public class TaksirHistoryDao
{
    private readonly LanlanexContext _context;

    public TaksirHistoryDao(LanlanexContext context)
    {
        _context = context;
    }

    /// <summary>
    /// Writes one history row exactly as the model holds it. Nothing here compares old and new
    /// values or checks that the item exists.
    /// </summary>
    public void Insert(TaksirHistory model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = """
            INSERT INTO TaksirHistoryEntity(id, idBarang, hargaPasarLama, hargaPasarBaru, hargaTaksirLama, hargaTaksirBaru, keterangan, createdAt)
            VALUES (@id, @idBarang, @hargaPasarLama, @hargaPasarBaru, @hargaTaksirLama, @hargaTaksirBaru, @keterangan, @createdAt)
        """;
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@idBarang", model.IdBarang);
        cmd.Parameters.AddWithValue("@hargaPasarLama", model.HargaPasarLama);
        cmd.Parameters.AddWithValue("@hargaPasarBaru", model.HargaPasarBaru);
        cmd.Parameters.AddWithValue("@hargaTaksirLama", model.HargaTaksirLama);
        cmd.Parameters.AddWithValue("@hargaTaksirBaru", model.HargaTaksirBaru);
        cmd.Parameters.AddWithValue("@keterangan", model.Keterangan);
        cmd.Parameters.AddWithValue("@createdAt", model.CreatedAt);
        cmd.ExecuteNonQuery();
    }

    public List<TaksirHistory> GetByBarang(string idBarang)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Ordering by createdAt descending puts the most recent change first.
        cmd.CommandText = "SELECT id, idBarang, hargaPasarLama, hargaPasarBaru, hargaTaksirLama, hargaTaksirBaru, keterangan, createdAt FROM TaksirHistoryEntity WHERE idBarang=@idBarang ORDER BY createdAt DESC";
        cmd.Parameters.AddWithValue("@idBarang", idBarang);
        using var r = cmd.ExecuteReader();
        var list = new List<TaksirHistory>();
        while (r.Read())
            list.Add(new TaksirHistory
            {
                Id = r.GetString(0),
                IdBarang = r.GetString(1),
                HargaPasarLama = r.GetInt64(2),
                HargaPasarBaru = r.GetInt64(3),
                HargaTaksirLama = r.GetInt64(4),
                HargaTaksirBaru = r.GetInt64(5),
                Keterangan = r.IsDBNull(6) ? string.Empty : r.GetString(6),
                CreatedAt = r.GetInt64(7)
            });
        return list;
    }
}
