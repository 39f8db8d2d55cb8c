/*
 * Reads and writes pawn loan rows in GadaiEntity over SQLite, returning either bare Gadai models
 * or flat rows joined with the customer and the pawned item. Every public method opens its own
 * connection from the shared context and disposes it on return, so no connection or transaction
 * outlives a call. Single-table reads share the GadaiColumns select and MapGadai, while joined
 * reads use JoinColumns and JoinFrom and are mapped by the same leading ordinals, so the column
 * lists and the ordinals read back must change together. Status travels as the enum member's name,
 * both in parameters and in the literal filters inside the queries.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using System;
using System.Collections.Generic;

namespace Lanlanex.WPF.Data.DAO;

public class GadaiDao
{
    /// <summary>
    /// Used only to create a fresh connection inside each method; no connection is kept between
    /// calls.
    /// </summary>
    private readonly LanlanexContext _context;

    /// <summary>
    /// Ordinals 0–13 repeat GadaiColumns in the same order, then come the customer's name and phone
    /// at 14–15 and the item's name, category and appraisal value at 16–18; ReadDetailsList and
    /// GetByBarang read these fixed positions.
    /// </summary>
    private const string JoinColumns = @"
            g.id, g.idNasabah, g.idBarang, g.nomorBon, g.jumlahPinjaman, g.bunga,
            g.dendaPerHari, g.jangkaWaktuHari, g.biayaAdmin, g.biayaProvisi, g.status, g.tglGadai, g.tglJatuhTempo, g.tglPelunasan,
            n.nama AS nasabahNama, n.noTelepon AS nasabahTelepon,
            b.nama AS barangNama, b.kategori AS barangKategori, b.hargaTaksir AS barangHargaTaksir";

    /// <summary>
    /// These are inner joins, so a pawn whose customer or item row is absent drops out of every
    /// joined result, while the GadaiColumns queries still return it.
    /// </summary>
    private const string JoinFrom = @"
            FROM GadaiEntity g
            JOIN NasabahEntity n ON n.id = g.idNasabah
            JOIN BarangEntity b ON b.id = g.idBarang";

    public GadaiDao(LanlanexContext context) => _context = context;

    public void Insert(Gadai model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = @"
                INSERT INTO GadaiEntity(id, idNasabah, idBarang, nomorBon, jumlahPinjaman, bunga,
                    dendaPerHari, jangkaWaktuHari, biayaAdmin, biayaProvisi, status, tglGadai, tglJatuhTempo, tglPelunasan)
                VALUES (@id, @idNasabah, @idBarang, @nomorBon, @jumlahPinjaman, @bunga,
                    @dendaPerHari, @jangkaWaktuHari, @biayaAdmin, @biayaProvisi, @status, @tglGadai, @tglJatuhTempo, @tglPelunasan)";
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@idNasabah", model.IdNasabah);
        cmd.Parameters.AddWithValue("@idBarang", model.IdBarang);
        cmd.Parameters.AddWithValue("@nomorBon", model.NomorBon);
        cmd.Parameters.AddWithValue("@jumlahPinjaman", model.JumlahPinjaman);
        cmd.Parameters.AddWithValue("@bunga", model.Bunga);
        cmd.Parameters.AddWithValue("@dendaPerHari", model.DendaPerHari);
        cmd.Parameters.AddWithValue("@jangkaWaktuHari", model.JangkaWaktuHari);
        cmd.Parameters.AddWithValue("@biayaAdmin", model.BiayaAdmin);
        cmd.Parameters.AddWithValue("@biayaProvisi", model.BiayaProvisi);
        // Status is stored as the enum member's name, which Enum.Parse in the readers and the
        // 'AKTIF' and 'DIPERPANJANG' literals in the filters depend on; renaming a member breaks
        // both.
        cmd.Parameters.AddWithValue("@status", model.Status.ToString());
        cmd.Parameters.AddWithValue("@tglGadai", model.TglGadai);
        cmd.Parameters.AddWithValue("@tglJatuhTempo", model.TglJatuhTempo);
        // A null payoff time is sent as DBNull because the provider does not bind a plain null;
        // the readers turn it back into null through IsDBNull.
        cmd.Parameters.AddWithValue("@tglPelunasan", (object?)model.TglPelunasan ?? System.DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Affects zero rows without error when the id does not exist; callers get no signal of a
    /// missing loan. A LUNAS status also stores the current time as tglPelunasan; any other status
    /// clears it.
    /// </summary>
    public void UpdateStatus(string id, GadaiStatus status)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "UPDATE GadaiEntity SET status=@status, tglPelunasan=@tglPelunasan WHERE id=@id";
        cmd.Parameters.AddWithValue("@id", id);
        cmd.Parameters.AddWithValue("@status", status.ToString());
        // The payoff time is taken at the moment of the update, as Unix milliseconds in UTC,
        // rather than supplied by the caller.
        cmd.Parameters.AddWithValue("@tglPelunasan",
            status == GadaiStatus.LUNAS ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() : System.DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// Stores a new due date and term, as an extension sets them.
    /// </summary>
    public void UpdateJatuhTempo(string id, long tglJatuhTempo, int jangkaWaktuHari)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Status is not touched here; a caller that wants the pawn marked DIPERPANJANG must also
        // call UpdateStatus.
        cmd.CommandText = "UPDATE GadaiEntity SET tglJatuhTempo=@tglJatuhTempo, jangkaWaktuHari=@jangkaWaktuHari WHERE id=@id";
        cmd.Parameters.AddWithValue("@id", id);
        cmd.Parameters.AddWithValue("@tglJatuhTempo", tglJatuhTempo);
        cmd.Parameters.AddWithValue("@jangkaWaktuHari", jangkaWaktuHari);
        cmd.ExecuteNonQuery();
    }

    public Gadai? GetById(string id)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // GadaiColumns already ends with its FROM clause, so the filter is appended straight after
        // it; null is returned when no row is read.
        cmd.CommandText = GadaiColumns() + " WHERE g.id=@id";
        cmd.Parameters.AddWithValue("@id", id);
        using var r = cmd.ExecuteReader();
        return r.Read() ? MapGadai(r) : null;
    }

    public List<Gadai> GetByBarang(string idBarang)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // JoinColumns begins with GadaiColumns' fourteen columns, so MapGadai reads it as is; the
        // customer's name follows at ordinal 14.
        cmd.CommandText = "SELECT " + JoinColumns + JoinFrom + " WHERE g.idBarang=@idBarang ORDER BY g.tglGadai DESC";
        cmd.Parameters.AddWithValue("@idBarang", idBarang);
        using var r = cmd.ExecuteReader();
        var list = new List<Gadai>();
        while (r.Read()) { var g = MapGadai(r); g.NasabahNama = r.GetString(14); list.Add(g); }
        return list;
    }

    public List<Gadai> GetByNasabah(string idNasabah)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = GadaiColumns() + " WHERE g.idNasabah=@idNasabah ORDER BY g.tglGadai DESC";
        cmd.Parameters.AddWithValue("@idNasabah", idNasabah);
        return ReadGadaiList(cmd);
    }

    public List<Gadai> GetAktif()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Both open states are included, soonest due date first; unlike GetJatuhTempo, extended
        // pawns appear here.
        cmd.CommandText = GadaiColumns() + " WHERE g.status IN ('AKTIF', 'DIPERPANJANG') ORDER BY g.tglJatuhTempo ASC";
        return ReadGadaiList(cmd);
    }

    public List<Gadai> GetJatuhTempo(long start, long end)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // BETWEEN is inclusive at both ends, so a due date equal to start or end is returned; only
        // AKTIF rows qualify, leaving DIPERPANJANG ones out, and nothing matches when start is
        // greater than end.
        cmd.CommandText = GadaiColumns() + " WHERE g.status='AKTIF' AND g.tglJatuhTempo BETWEEN @start AND @end ORDER BY g.tglJatuhTempo ASC";
        cmd.Parameters.AddWithValue("@start", start);
        cmd.Parameters.AddWithValue("@end", end);
        return ReadGadaiList(cmd);
    }

    public List<Gadai> GetAll()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = GadaiColumns() + " ORDER BY g.tglGadai DESC";
        return ReadGadaiList(cmd);
    }

    public List<GadaiWithDetails> GetAktifWithDetails()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Same filter and ordering as GetAktif, with the customer and item fields added from the
        // join.
        cmd.CommandText = "SELECT " + JoinColumns + JoinFrom + " WHERE g.status IN ('AKTIF', 'DIPERPANJANG') ORDER BY g.tglJatuhTempo ASC";
        return ReadDetailsList(cmd);
    }

    public List<GadaiWithDetails> GetAllWithDetails()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT " + JoinColumns + JoinFrom + " ORDER BY g.tglGadai DESC";
        return ReadDetailsList(cmd);
    }

    public List<GadaiWithDetails> GetJatuhTempoDetails(long batasAtas)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // There is no lower bound, so overdue pawns come back along with those still ahead; a due
        // date exactly equal to batasAtas is excluded by the strict less-than.
        cmd.CommandText = "SELECT " + JoinColumns + JoinFrom + " WHERE g.status='AKTIF' AND g.tglJatuhTempo < @batasAtas ORDER BY g.tglJatuhTempo ASC";
        cmd.Parameters.AddWithValue("@batasAtas", batasAtas);
        return ReadDetailsList(cmd);
    }

    public List<RiwayatNasabah> GetRiwayatNasabah(string idNasabah)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // The ordinals here differ from GadaiColumns: biayaAdmin and biayaProvisi are not
        // selected, so status sits at 8, the item columns at 12–15 and the payment sum at 16.
        // COALESCE turns a pawn with no payments into 0 rather than NULL, so GetInt64(16) never
        // meets a null.
        cmd.CommandText = @"
                SELECT g.id, g.idNasabah, g.idBarang, g.nomorBon, g.jumlahPinjaman, g.bunga,
                    g.dendaPerHari, g.jangkaWaktuHari, g.status, g.tglGadai, g.tglJatuhTempo, g.tglPelunasan,
                    b.nama AS barangNama, b.kategori AS barangKategori,
                    b.hargaPasar AS barangHargaPasar, b.hargaTaksir AS barangHargaTaksir,
                    (SELECT COALESCE(SUM(p.jumlahBayar), 0) FROM PembayaranEntity p WHERE p.idGadai = g.id) AS totalDibayar
                FROM GadaiEntity g
                JOIN BarangEntity b ON b.id = g.idBarang
                WHERE g.idNasabah = @idNasabah
                ORDER BY g.tglGadai DESC";
        cmd.Parameters.AddWithValue("@idNasabah", idNasabah);
        using var r = cmd.ExecuteReader();
        var list = new List<RiwayatNasabah>();
        while (r.Read())
        {
            // TotalDibayar sums the pawn's payments (without fines, as PembayaranDao.GetTotalByGadai);
            // SisaPinjaman is the loan less that, never below 0.
            var dibayar = r.GetInt64(16);
            // For a loan of 5,000,000 with 1,500,000 paid, SisaPinjaman is 3,500,000. SudahLunas
            // follows the stored status text alone, so a fully paid pawn not yet marked LUNAS
            // stays false.
            list.Add(new RiwayatNasabah
            {
                Id = r.GetString(0),
                IdNasabah = r.GetString(1),
                IdBarang = r.GetString(2),
                NomorBon = r.GetString(3),
                JumlahPinjaman = r.GetInt64(4),
                Bunga = r.GetDouble(5),
                JangkaWaktuHari = r.GetInt32(7),
                Status = Enum.Parse<GadaiStatus>(r.GetString(8)),
                BarangNama = r.GetString(12),
                BarangKategori = r.GetString(13),
                BarangHargaPasar = r.GetInt64(14),
                BarangHargaTaksir = r.GetInt64(15),
                TotalDibayar = dibayar,
                SisaPinjaman = Math.Max(0, r.GetInt64(4) - dibayar),
                SudahLunas = r.GetString(8) == nameof(GadaiStatus.LUNAS)
            });
        }
        return list;
    }

    /// <summary>
    /// Callers append WHERE and ORDER BY directly after this text, so it must keep ending with its
    /// FROM clause.
    /// </summary>
    private static string GadaiColumns() => @"
            SELECT g.id, g.idNasabah, g.idBarang, g.nomorBon, g.jumlahPinjaman, g.bunga,
                g.dendaPerHari, g.jangkaWaktuHari, g.biayaAdmin, g.biayaProvisi, g.status, g.tglGadai, g.tglJatuhTempo, g.tglPelunasan
            FROM GadaiEntity g";

    /// <summary>
    /// The command's connection belongs to the caller and stays open through the caller's using
    /// scope; the list is filled completely before returning, so nothing is read after that
    /// connection is disposed.
    /// </summary>
    private static List<Gadai> ReadGadaiList(SqliteCommand cmd)
    {
        using var r = cmd.ExecuteReader();
        var list = new List<Gadai>();
        while (r.Read()) { list.Add(MapGadai(r)); }
        return list;
    }

    /// <summary>
    /// Reads by ordinal, so it fits any result whose first fourteen columns follow GadaiColumns'
    /// order. Enum.Parse throws on status text that is not a member name, which aborts the whole
    /// read.
    /// </summary>
    private static Gadai MapGadai(SqliteDataReader r) => new()
    {
        Id = r.GetString(0),
        IdNasabah = r.GetString(1),
        IdBarang = r.GetString(2),
        NomorBon = r.GetString(3),
        JumlahPinjaman = r.GetInt64(4),
        Bunga = r.GetDouble(5),
        DendaPerHari = r.GetDouble(6),
        JangkaWaktuHari = r.GetInt32(7),
        BiayaAdmin = r.GetInt64(8),
        BiayaProvisi = r.GetInt64(9),
        Status = Enum.Parse<GadaiStatus>(r.GetString(10)),
        TglGadai = r.GetInt64(11),
        TglJatuhTempo = r.GetInt64(12),
        TglPelunasan = r.IsDBNull(13) ? null : r.GetInt64(13)
    };

    /// <summary>
    /// Expects the JoinColumns layout at ordinals 0–18.
    /// </summary>
    private static List<GadaiWithDetails> ReadDetailsList(SqliteCommand cmd)
    {
        using var r = cmd.ExecuteReader();
        var list = new List<GadaiWithDetails>();
        while (r.Read())
        {
            list.Add(new GadaiWithDetails
            {
                Id = r.GetString(0),
                IdNasabah = r.GetString(1),
                IdBarang = r.GetString(2),
                NomorBon = r.GetString(3),
                JumlahPinjaman = r.GetInt64(4),
                Bunga = r.GetDouble(5),
                DendaPerHari = r.GetDouble(6),
                JangkaWaktuHari = r.GetInt32(7),
                Status = Enum.Parse<GadaiStatus>(r.GetString(10)),
                TglGadai = r.GetInt64(11),
                TglJatuhTempo = r.GetInt64(12),
                TglPelunasan = r.IsDBNull(13) ? null : r.GetInt64(13),
                NasabahNama = r.GetString(14),
                NasabahTelepon = r.GetString(15),
                BarangNama = r.GetString(16),
                BarangKategori = r.GetString(17),
                BarangHargaTaksir = r.GetInt64(18)
            });
        }
        return list;
    }

    public List<PerpanjanganItem> GetPerpanjanganList()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // perpanjanganKe counts the pawn's PERPANJANG transactions through a correlated subquery
        // and gives 0 when there are none; only pawns in DIPERPANJANG status are listed, latest
        // due date first.
        cmd.CommandText = @"
                SELECT g.id, g.nomorBon, n.nama AS nasabahNama,
                    (SELECT COUNT(*) FROM TransaksiEntity t WHERE t.idGadai=g.id AND t.jenis='PERPANJANG') AS perpanjanganKe,
                    g.jumlahPinjaman, g.tglJatuhTempo, g.tglJatuhTempo
                FROM GadaiEntity g
                JOIN NasabahEntity n ON n.id = g.idNasabah
                WHERE g.status='DIPERPANJANG'
                ORDER BY g.tglJatuhTempo DESC";
        using var r = cmd.ExecuteReader();
        var list = new List<PerpanjanganItem>();
        while (r.Read())
        {
            list.Add(new PerpanjanganItem
            {
                Id = r.GetString(0),
                NomorBon = r.GetString(1),
                NasabahNama = r.GetString(2),
                PerpanjanganKe = r.GetInt32(3),
                JumlahPinjaman = r.GetInt64(4),
                TglPerpanjangan = r.GetInt64(5),
                TglJatuhTempoBaru = r.GetInt64(6)
            });
        }
        return list;
    }

    public void Delete(string id)
    {
        using var conn = _context.CreateConnection();
        // The three child tables are cleared before the pawn row itself, and all four deletes
        // share one transaction, so a failure at any step undoes the earlier ones and leaves the
        // pawn and its records intact.
        using var tx = conn.BeginTransaction();
        try
        {
            using var cmd = conn.CreateCommand();
            // Microsoft.Data.Sqlite requires every command on a connection with an active
            // transaction to name that transaction, or execution throws.
            cmd.Transaction = tx;
            cmd.CommandText = "DELETE FROM PembayaranEntity WHERE idGadai=@id";
            cmd.Parameters.AddWithValue("@id", id);
            cmd.ExecuteNonQuery();
            // The same @id parameter is reused; only CommandText changes between the deletes.
            cmd.CommandText = "DELETE FROM LelangEntity WHERE idGadai=@id";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "DELETE FROM TransaksiEntity WHERE idGadai=@id";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "DELETE FROM GadaiEntity WHERE id=@id";
            cmd.ExecuteNonQuery();
            tx.Commit();
        }
        catch
        {
            // The transaction is rolled back before rethrowing, so the caller gets the original
            // exception with nothing left half deleted.
            tx.Rollback();
            throw;
        }
    }
}
