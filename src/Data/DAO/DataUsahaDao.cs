/*
 * Reads and writes the business-profile record kept in DataUsahaEntity, with each call on its own
 * connection from LanlanexContext. Get returns the first row found, or null on an empty table, and
 * turns NULL text columns into empty strings. Upsert writes the whole record keyed by its id.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Data.DAO;

public class DataUsahaDao
{
    private readonly LanlanexContext _context;

    public DataUsahaDao(LanlanexContext context)
    {
        _context = context;
    }

    public DataUsaha? Get()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // LIMIT 1 without ORDER BY: if several rows exist, which one comes back is not fixed.
        cmd.CommandText = "SELECT id, namaUsaha, alamat, telepon, kota, updatedAt FROM DataUsahaEntity LIMIT 1";
        using var reader = cmd.ExecuteReader();
        if (!reader.Read()) return null;
        return new DataUsaha
        {
            Id = reader.GetString(0),
            NamaUsaha = reader.IsDBNull(1) ? string.Empty : reader.GetString(1),
            Alamat = reader.IsDBNull(2) ? string.Empty : reader.GetString(2),
            Telepon = reader.IsDBNull(3) ? string.Empty : reader.GetString(3),
            Kota = reader.IsDBNull(4) ? string.Empty : reader.GetString(4),
            UpdatedAt = reader.GetInt64(5)
        };
    }

    public void Upsert(DataUsaha model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // INSERT OR REPLACE is keyed on id. An existing row with the same id is replaced in full,
        // while a different id adds another row instead of overwriting the first, and Get then
        // reads just one of them.
        cmd.CommandText = """
            INSERT OR REPLACE INTO DataUsahaEntity(id, namaUsaha, alamat, telepon, kota, updatedAt)
            VALUES (@id, @namaUsaha, @alamat, @telepon, @kota, @updatedAt)
            """;
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@namaUsaha", model.NamaUsaha);
        cmd.Parameters.AddWithValue("@alamat", model.Alamat);
        cmd.Parameters.AddWithValue("@telepon", model.Telepon);
        cmd.Parameters.AddWithValue("@kota", model.Kota);
        cmd.Parameters.AddWithValue("@updatedAt", model.UpdatedAt);
        cmd.ExecuteNonQuery();
    }
}
