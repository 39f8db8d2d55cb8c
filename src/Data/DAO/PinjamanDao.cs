/*
 * Reads and writes loan records in the PinjamanEntity SQLite table, each method opening its own
 * connection from the shared context and disposing it before returning. Full rows are read through
 * the Cols projection and turned into models by Map, which depends on that projection's column
 * order. Listing queries join the customer and item tables to add their names and return lighter
 * PinjamanWithDetails rows. Enum fields are stored as their names and parsed back with Enum.Parse.
 * Insert writes every column through AddParams, while Update changes only the status, settlement
 * date and note.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Data.DAO;

public class PinjamanDao
{
    private readonly LanlanexContext _context;

    public PinjamanDao(LanlanexContext context)
    {
        _context = context;
    }

    /// <summary>
    /// The order of these sixteen columns is the ordinal contract for Map (id at 0 through
    /// keterangan at 15), so adding or reordering a column here means updating Map's indexes too.
    /// jenisBunga is written on insert but not selected here.
    /// </summary>
    private const string Cols = "p.id, p.idNasabah, p.idBarang, p.nomorPinjaman, p.jumlahPinjaman, p.bungaPersen, p.dendaPerHari, p.periode, p.metode, p.jangkaWaktu, p.biayaAdmin, p.status, p.tglPinjaman, p.tglJatuhTempo, p.tglLunas, p.keterangan";

    public void Insert(PinjamanNonGadai model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // The parameter names in VALUES must match the names AddParams adds, or the command fails
        // on an unbound parameter.
        cmd.CommandText = """
            INSERT INTO PinjamanEntity(id, idNasabah, idBarang, nomorPinjaman,
                jumlahPinjaman, bungaPersen, dendaPerHari, periode, metode, jenisBunga,
                jangkaWaktu, biayaAdmin, status, tglPinjaman, tglJatuhTempo, tglLunas, keterangan)
            VALUES (@id, @idNasabah, @idBarang, @nomorPinjaman,
                @jumlahPinjaman, @bungaPersen, @dendaPerHari, @periode, @metode, @jenisBunga,
                @jangkaWaktu, @biayaAdmin, @status, @tglPinjaman, @tglJatuhTempo, @tglLunas, @keterangan)
        """;
        AddParams(cmd, model);
        cmd.ExecuteNonQuery();
    }

    public void Update(PinjamanNonGadai model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Only status, tglLunas and keterangan change; amounts, dates, rates and the linked
        // customer and item keep their inserted values. An id that matches no row updates nothing
        // and raises no error, because the affected-row count is ignored.
        cmd.CommandText = """
            UPDATE PinjamanEntity SET
                status=@status, tglLunas=@tglLunas, keterangan=@keterangan
            WHERE id=@id
        """;
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@status", model.Status.ToString());
        // A null TglLunas is sent as DBNull so the column is cleared to SQL NULL.
        cmd.Parameters.AddWithValue("@tglLunas", model.TglLunas ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@keterangan", model.Keterangan);
        cmd.ExecuteNonQuery();
    }

    public void Delete(string id)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Deleting an id that does not exist is a silent no-op.
        cmd.CommandText = "DELETE FROM PinjamanEntity WHERE id=@id";
        cmd.Parameters.AddWithValue("@id", id);
        cmd.ExecuteNonQuery();
    }

    public PinjamanNonGadai? GetById(string id)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = $"SELECT {Cols} FROM PinjamanEntity p WHERE p.id=@id";
        cmd.Parameters.AddWithValue("@id", id);
        using var r = cmd.ExecuteReader();
        // Returns null when no row matches; otherwise only the first row is mapped.
        return r.Read() ? Map(r) : null;
    }

    public List<PinjamanNonGadai> GetAll()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Newest loans come first, by tglPinjaman descending.
        cmd.CommandText = $"SELECT {Cols} FROM PinjamanEntity p ORDER BY p.tglPinjaman DESC";
        using var r = cmd.ExecuteReader();
        var list = new List<PinjamanNonGadai>();
        while (r.Read())
            list.Add(Map(r));
        return list;
    }

    public List<PinjamanWithDetails> GetAllWithDetails()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Inner joins drop any loan whose customer or item row is missing, so this list can be
        // shorter than GetAll. Period and method stay raw strings here, while status is parsed.
        cmd.CommandText = """
            SELECT p.id, p.nomorPinjaman, n.nama AS nasabahNama, b.nama AS barangNama,
                p.jumlahPinjaman, p.bungaPersen, p.periode, p.metode, p.status, p.tglPinjaman, p.tglJatuhTempo
            FROM PinjamanEntity p
            JOIN NasabahEntity n ON n.id = p.idNasabah
            JOIN BarangEntity b ON b.id = p.idBarang
            ORDER BY p.tglPinjaman DESC
        """;
        using var r = cmd.ExecuteReader();
        var list = new List<PinjamanWithDetails>();
        while (r.Read())
            list.Add(new PinjamanWithDetails
            {
                Id = r.GetString(0),
                NomorPinjaman = r.GetString(1),
                NasabahNama = r.GetString(2),
                BarangNama = r.GetString(3),
                JumlahPinjaman = r.GetInt64(4),
                BungaPersen = r.GetDouble(5),
                PeriodeStr = r.GetString(6),
                MetodeStr = r.GetString(7),
                Status = Enum.Parse<StatusPinjaman>(r.GetString(8)),
                TglPinjaman = r.GetInt64(9),
                TglJatuhTempo = r.GetInt64(10)
            });
        return list;
    }

    public long GetTotalAktifByBarang(string idBarang)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // COALESCE turns an empty match into 0 instead of NULL. For example, two AKTIF loans of
        // 500000 and 250000 on the same item give 750000, and no active loans give 0. The literal
        // 'AKTIF' must equal the enum name that Status.ToString() stores.
        cmd.CommandText = "SELECT COALESCE(SUM(jumlahPinjaman), 0) FROM PinjamanEntity WHERE idBarang=@idBarang AND status='AKTIF'";
        cmd.Parameters.AddWithValue("@idBarang", idBarang);
        // The boxed result is unboxed straight to long, so it only works while SQLite returns an
        // integer sum.
        return (long)(cmd.ExecuteScalar() ?? 0L);
    }

    public List<PinjamanWithDetails> GetByNasabah(string idNasabah)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Same projection, joins and column positions as GetAllWithDetails, narrowed to one
        // customer.
        cmd.CommandText = """
            SELECT p.id, p.nomorPinjaman, n.nama AS nasabahNama, b.nama AS barangNama,
                p.jumlahPinjaman, p.bungaPersen, p.periode, p.metode, p.status, p.tglPinjaman, p.tglJatuhTempo
            FROM PinjamanEntity p
            JOIN NasabahEntity n ON n.id = p.idNasabah
            JOIN BarangEntity b ON b.id = p.idBarang
            WHERE p.idNasabah = @idNasabah
            ORDER BY p.tglPinjaman DESC
        """;
        cmd.Parameters.AddWithValue("@idNasabah", idNasabah);
        using var r = cmd.ExecuteReader();
        var list = new List<PinjamanWithDetails>();
        while (r.Read())
            list.Add(new PinjamanWithDetails
            {
                Id = r.GetString(0),
                NomorPinjaman = r.GetString(1),
                NasabahNama = r.GetString(2),
                BarangNama = r.GetString(3),
                JumlahPinjaman = r.GetInt64(4),
                BungaPersen = r.GetDouble(5),
                PeriodeStr = r.GetString(6),
                MetodeStr = r.GetString(7),
                Status = Enum.Parse<StatusPinjaman>(r.GetString(8)),
                TglPinjaman = r.GetInt64(9),
                TglJatuhTempo = r.GetInt64(10)
            });
        return list;
    }

    public List<PinjamanWithDetails> GetByBarang(string idBarang)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Same projection, joins and column positions as GetAllWithDetails, narrowed to one item.
        cmd.CommandText = """
            SELECT p.id, p.nomorPinjaman, n.nama AS nasabahNama, b.nama AS barangNama,
                p.jumlahPinjaman, p.bungaPersen, p.periode, p.metode, p.status, p.tglPinjaman, p.tglJatuhTempo
            FROM PinjamanEntity p
            JOIN NasabahEntity n ON n.id = p.idNasabah
            JOIN BarangEntity b ON b.id = p.idBarang
            WHERE p.idBarang = @idBarang
            ORDER BY p.tglPinjaman DESC
        """;
        cmd.Parameters.AddWithValue("@idBarang", idBarang);
        using var r = cmd.ExecuteReader();
        var list = new List<PinjamanWithDetails>();
        while (r.Read())
            list.Add(new PinjamanWithDetails
            {
                Id = r.GetString(0),
                NomorPinjaman = r.GetString(1),
                NasabahNama = r.GetString(2),
                BarangNama = r.GetString(3),
                JumlahPinjaman = r.GetInt64(4),
                BungaPersen = r.GetDouble(5),
                PeriodeStr = r.GetString(6),
                MetodeStr = r.GetString(7),
                Status = Enum.Parse<StatusPinjaman>(r.GetString(8)),
                TglPinjaman = r.GetInt64(9),
                TglJatuhTempo = r.GetInt64(10)
            });
        return list;
    }

    /// <summary>
    /// Builds a full model from a row shaped by Cols. A NULL tglLunas becomes null, and a NULL
    /// keterangan becomes an empty string. Unknown enum text in periode, metode or status makes
    /// Enum.Parse throw.
    /// </summary>
    private static PinjamanNonGadai Map(SqliteDataReader r) => new()
    {
        Id = r.GetString(0),
        IdNasabah = r.GetString(1),
        IdBarang = r.GetString(2),
        NomorPinjaman = r.GetString(3),
        JumlahPinjaman = r.GetInt64(4),
        BungaPersen = r.GetDouble(5),
        DendaPerHari = r.GetDouble(6),
        Periode = Enum.Parse<PeriodeBunga>(r.GetString(7)),
        Metode = Enum.Parse<MetodeBunga>(r.GetString(8)),
        JangkaWaktu = r.GetInt32(9),
        BiayaAdmin = r.GetInt64(10),
        Status = Enum.Parse<StatusPinjaman>(r.GetString(11)),
        TglPinjaman = r.GetInt64(12),
        TglJatuhTempo = r.GetInt64(13),
        TglLunas = r.IsDBNull(14) ? null : r.GetInt64(14),
        Keterangan = r.IsDBNull(15) ? string.Empty : r.GetString(15)
    };

    private static void AddParams(SqliteCommand cmd, PinjamanNonGadai m)
    {
        cmd.Parameters.AddWithValue("@id", m.Id);
        cmd.Parameters.AddWithValue("@idNasabah", m.IdNasabah);
        cmd.Parameters.AddWithValue("@idBarang", m.IdBarang);
        cmd.Parameters.AddWithValue("@nomorPinjaman", m.NomorPinjaman);
        cmd.Parameters.AddWithValue("@jumlahPinjaman", m.JumlahPinjaman);
        cmd.Parameters.AddWithValue("@bungaPersen", m.BungaPersen);
        cmd.Parameters.AddWithValue("@dendaPerHari", m.DendaPerHari);
        cmd.Parameters.AddWithValue("@periode", m.Periode.ToString());
        cmd.Parameters.AddWithValue("@metode", m.Metode.ToString());
        // jenisBunga combines the two enum names with a hyphen, for example a period named A and a
        // method named B give "A-B". This column is never read back by Map.
        cmd.Parameters.AddWithValue("@jenisBunga", $"{m.Periode}-{m.Metode}");
        cmd.Parameters.AddWithValue("@jangkaWaktu", m.JangkaWaktu);
        cmd.Parameters.AddWithValue("@biayaAdmin", m.BiayaAdmin);
        cmd.Parameters.AddWithValue("@status", m.Status.ToString());
        cmd.Parameters.AddWithValue("@tglPinjaman", m.TglPinjaman);
        cmd.Parameters.AddWithValue("@tglJatuhTempo", m.TglJatuhTempo);
        // A missing settlement date is stored as SQL NULL, which Map turns back into null.
        cmd.Parameters.AddWithValue("@tglLunas", m.TglLunas ?? (object)DBNull.Value);
        cmd.Parameters.AddWithValue("@keterangan", m.Keterangan);
    }
}
