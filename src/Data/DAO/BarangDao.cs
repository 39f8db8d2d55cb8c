/*
 * Stores and loads pawned items (Barang) in the BarangEntity table, opening a fresh connection
 * from the shared LanlanexContext on each call and closing it when the method returns. The nested
 * NilaiTaksir valuation is flattened into the hargaPasar, hargaTaksir, kondisi and catatan columns
 * on write. Every read path goes through MapToModel, which rebuilds that valuation. Kategori
 * travels as the enum member name, so the writes and MapToModel's parse must stay in step. Delete
 * refuses to remove an item still referenced by GadaiEntity or PinjamanEntity rows.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Data.DAO;

public class BarangDao
{
    /// <summary>
    /// Source of open connections; the DAO holds no connection of its own between calls.
    /// </summary>
    private readonly LanlanexContext _context;

    public BarangDao(LanlanexContext context)
    {
        _context = context;
    }

    public void Insert(Barang model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // tglKeluar is not written here, so a new row takes the column default of 0.
        cmd.CommandText = """
            INSERT INTO BarangEntity(id, nama, kategori, deskripsi, hargaPasar, hargaTaksir, kondisi, catatan)
            VALUES (@id, @nama, @kategori, @deskripsi, @hargaPasar, @hargaTaksir, @kondisi, @catatan)
            """;
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@nama", model.Nama);
        // Stored as the enum member name, which MapToModel parses back with Enum.Parse, so
        // renaming an enum member makes rows already saved under the old name unreadable.
        cmd.Parameters.AddWithValue("@kategori", model.Kategori.ToString());
        cmd.Parameters.AddWithValue("@deskripsi", model.Deskripsi);
        cmd.Parameters.AddWithValue("@hargaPasar", model.NilaiTaksir.HargaPasar);
        cmd.Parameters.AddWithValue("@hargaTaksir", model.NilaiTaksir.HargaTaksir);
        cmd.Parameters.AddWithValue("@kondisi", model.NilaiTaksir.Kondisi);
        cmd.Parameters.AddWithValue("@catatan", model.NilaiTaksir.Catatan);
        cmd.ExecuteNonQuery();
    }

    public void Update(Barang model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Overwrites every stored column, including tglKeluar, on the row with the model's id. The
        // id itself is never changed, and an id with no row updates nothing and raises no error.
        cmd.CommandText = """
            UPDATE BarangEntity SET nama=@nama, kategori=@kategori, deskripsi=@deskripsi,
                hargaPasar=@hargaPasar, hargaTaksir=@hargaTaksir, kondisi=@kondisi, catatan=@catatan,
                tglKeluar=@tglKeluar
            WHERE id=@id
            """;
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@nama", model.Nama);
        cmd.Parameters.AddWithValue("@kategori", model.Kategori.ToString());
        cmd.Parameters.AddWithValue("@deskripsi", model.Deskripsi);
        cmd.Parameters.AddWithValue("@hargaPasar", model.NilaiTaksir.HargaPasar);
        cmd.Parameters.AddWithValue("@hargaTaksir", model.NilaiTaksir.HargaTaksir);
        cmd.Parameters.AddWithValue("@kondisi", model.NilaiTaksir.Kondisi);
        cmd.Parameters.AddWithValue("@catatan", model.NilaiTaksir.Catatan);
        cmd.Parameters.AddWithValue("@tglKeluar", model.TglKeluar);
        cmd.ExecuteNonQuery();
    }

    public void Delete(string id)
    {
        using var conn = _context.CreateConnection();

        using var checkCmd = conn.CreateCommand();
        // Both checks run on the same connection before the delete. Either one finding rows throws
        // InvalidOperationException carrying the count, and the item stays in place.
        checkCmd.CommandText = "SELECT COUNT(*) FROM GadaiEntity WHERE idBarang=@id";
        checkCmd.Parameters.AddWithValue("@id", id);
        // COUNT(*) always yields one row, which SQLite returns as a 64-bit integer, hence the cast
        // to long.
        var gadaiCount = (long)(checkCmd.ExecuteScalar() ?? 0L);
        if (gadaiCount > 0)
            throw new InvalidOperationException($"Barang ini masih digunakan di {gadaiCount} data gadai. Hapus data gadai terlebih dahulu.");

        // The @id parameter bound above stays on the reused command, so the second check and the
        // delete need no new binding.
        checkCmd.CommandText = "SELECT COUNT(*) FROM PinjamanEntity WHERE idBarang=@id";
        var pinjamanCount = (long)(checkCmd.ExecuteScalar() ?? 0L);
        if (pinjamanCount > 0)
            throw new InvalidOperationException($"Barang ini masih digunakan di {pinjamanCount} data pinjaman. Hapus data pinjaman terlebih dahulu.");

        checkCmd.CommandText = "DELETE FROM BarangEntity WHERE id=@id";
        // An id with no matching row deletes nothing and raises no error.
        checkCmd.ExecuteNonQuery();
    }

    public Barang? GetById(string id)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT id, nama, kategori, deskripsi, hargaPasar, hargaTaksir, kondisi, catatan, tglKeluar FROM BarangEntity WHERE id=@id";
        cmd.Parameters.AddWithValue("@id", id);
        using var reader = cmd.ExecuteReader();
        // Returns null when no row has the id; id is the primary key, so at most one row can
        // match.
        return reader.Read() ? MapToModel(reader) : null;
    }

    public List<Barang> GetAll()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT id, nama, kategori, deskripsi, hargaPasar, hargaTaksir, kondisi, catatan, tglKeluar FROM BarangEntity ORDER BY nama ASC";
        using var reader = cmd.ExecuteReader();
        var list = new List<Barang>();
        while (reader.Read())
            list.Add(MapToModel(reader));
        return list;
    }

    public List<Barang> Search(string query)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = """
            SELECT id, nama, kategori, deskripsi, hargaPasar, hargaTaksir, kondisi, catatan, tglKeluar
            FROM BarangEntity
            WHERE nama LIKE @q OR kategori LIKE @q
            ORDER BY nama ASC
            """;
        // Wraps the query in % wildcards for a substring match on either column: "ema" becomes
        // "%ema%", and an empty query becomes "%%", which matches every row. Kategori is matched
        // against the stored enum names, and SQLite's LIKE ignores case only for ASCII letters.
        cmd.Parameters.AddWithValue("@q", $"%{query}%");
        using var reader = cmd.ExecuteReader();
        var list = new List<Barang>();
        while (reader.Read())
            list.Add(MapToModel(reader));
        return list;
    }

    /// <summary>
    /// Reads by ordinal, so the column order in each SELECT above must stay 0 id through 8
    /// tglKeluar. The nullable text columns deskripsi, kondisi and catatan become string.Empty, and
    /// the NOT NULL integer columns are read directly.
    /// </summary>
    private static Barang MapToModel(SqliteDataReader r) => new()
    {
        Id = r.GetString(0),
        Nama = r.GetString(1),
        Kategori = Enum.Parse<KategoriBarang>(r.GetString(2)),
        Deskripsi = r.IsDBNull(3) ? string.Empty : r.GetString(3),
        NilaiTaksir = new NilaiTaksir
        {
            HargaPasar = r.GetInt64(4),
            HargaTaksir = r.GetInt64(5),
            Kondisi = r.IsDBNull(6) ? string.Empty : r.GetString(6),
            Catatan = r.IsDBNull(7) ? string.Empty : r.GetString(7)
        },
        TglKeluar = r.GetInt64(8)
    };
}
