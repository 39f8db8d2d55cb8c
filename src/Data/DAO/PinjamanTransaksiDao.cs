/*
 * Records installment payments against loans and reads them back for one loan or as totals over
 * all loans. The payment with the highest angsuranKe is taken as a loan's current state: the
 * per-loan helpers take the last element of the ascending list from GetByIdPinjaman, and
 * GetTotalSisaPokokAktif picks the top row per loan with a window function. Empty results are
 * reported as 0 rather than null.
 */
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Data.DAO;

public class PinjamanTransaksiDao
{
    private readonly LanlanexContext _context;

    public PinjamanTransaksiDao(LanlanexContext context)
    {
        _context = context;
    }

    public void Insert(PinjamanTransaksi model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = """
            INSERT INTO PinjamanTransaksiEntity(id, idPinjaman, angsuranKe, jumlahBayar, bungaBayar,
                denda, pokokBayar, sisaPokok, metodeBayar, tglBayar, status)
            VALUES (@id, @idPinjaman, @angsuranKe, @jumlahBayar, @bungaBayar,
                @denda, @pokokBayar, @sisaPokok, @metodeBayar, @tglBayar, @status)
        """;
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@idPinjaman", model.IdPinjaman);
        cmd.Parameters.AddWithValue("@angsuranKe", model.AngsuranKe);
        cmd.Parameters.AddWithValue("@jumlahBayar", model.JumlahBayar);
        cmd.Parameters.AddWithValue("@bungaBayar", model.BungaBayar);
        cmd.Parameters.AddWithValue("@denda", model.Denda);
        cmd.Parameters.AddWithValue("@pokokBayar", model.PokokBayar);
        cmd.Parameters.AddWithValue("@sisaPokok", model.SisaPokok);
        cmd.Parameters.AddWithValue("@metodeBayar", model.MetodeBayar);
        cmd.Parameters.AddWithValue("@tglBayar", model.TglBayar);
        // Status and MetodeBayar are stored as the plain strings the model holds, with no enum
        // conversion.
        cmd.Parameters.AddWithValue("@status", model.Status);
        cmd.ExecuteNonQuery();
    }

    public List<PinjamanTransaksi> GetByIdPinjaman(string idPinjaman)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Ascending angsuranKe puts the latest installment last, which GetTotalSisaPokok and
        // GetAngsuranTerakhir rely on.
        cmd.CommandText = "SELECT id, idPinjaman, angsuranKe, jumlahBayar, bungaBayar, denda, pokokBayar, sisaPokok, metodeBayar, tglBayar, status FROM PinjamanTransaksiEntity WHERE idPinjaman = @idPinjaman ORDER BY angsuranKe ASC";
        cmd.Parameters.AddWithValue("@idPinjaman", idPinjaman);
        using var r = cmd.ExecuteReader();
        var list = new List<PinjamanTransaksi>();
        while (r.Read())
            list.Add(Map(r));
        return list;
    }

    /// <summary>
    /// Returns the remaining principal after the latest installment, not a sum. For example,
    /// installments 1, 2 and 3 with sisaPokok 800, 600 and 400 give 400. A loan with no payment
    /// rows gives 0.
    /// </summary>
    public long GetTotalSisaPokok(string idPinjaman)
    {
        var transaksi = GetByIdPinjaman(idPinjaman);
        if (transaksi.Count == 0) return 0;
        return transaksi[^1].SisaPokok;
    }

    /// <summary>
    /// Returns the highest installment number recorded, or 0 when the loan has no payments.
    /// </summary>
    public int GetAngsuranTerakhir(string idPinjaman)
    {
        var transaksi = GetByIdPinjaman(idPinjaman);
        if (transaksi.Count == 0) return 0;
        return transaksi[^1].AngsuranKe;
    }

    public long GetTotalJumlahBayar()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Sums over every loan regardless of status. COALESCE gives 0 on an empty table, and
        // Convert.ToInt64 accepts whatever numeric type SQLite returns.
        cmd.CommandText = "SELECT COALESCE(SUM(jumlahBayar), 0) FROM PinjamanTransaksiEntity";
        return Convert.ToInt64(cmd.ExecuteScalar());
    }

    public long GetTotalDenda()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT COALESCE(SUM(denda), 0) FROM PinjamanTransaksiEntity";
        return Convert.ToInt64(cmd.ExecuteScalar());
    }

    public long GetTotalSisaPokokAktif()
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // ROW_NUMBER ranks each active loan's payments by angsuranKe, highest first, and only rank
        // 1 is kept. For example, loan A with rows (1, 900) and (2, 700) plus loan B with (1, 300)
        // gives 700 + 300 = 1000. Active loans with no payments add nothing.
        cmd.CommandText = """
            SELECT COALESCE(SUM(latest.sisaPokok), 0)
            FROM (
                SELECT pt.idPinjaman, pt.sisaPokok,
                    ROW_NUMBER() OVER (PARTITION BY pt.idPinjaman ORDER BY pt.angsuranKe DESC) rn
                FROM PinjamanTransaksiEntity pt
                INNER JOIN PinjamanEntity p ON p.id = pt.idPinjaman
                WHERE p.status = 'AKTIF'
            ) latest
            WHERE latest.rn = 1
        """;
        return Convert.ToInt64(cmd.ExecuteScalar());
    }

    /// <summary>
    /// NULL denda becomes 0, NULL metodeBayar becomes an empty string, and NULL status defaults to
    /// "LUNAS".
    /// </summary>
    private static PinjamanTransaksi Map(SqliteDataReader r) => new()
    {
        Id = r.GetString(0),
        IdPinjaman = r.GetString(1),
        AngsuranKe = r.GetInt32(2),
        JumlahBayar = r.GetInt64(3),
        BungaBayar = r.GetInt64(4),
        Denda = r.IsDBNull(5) ? 0 : r.GetInt64(5),
        PokokBayar = r.GetInt64(6),
        SisaPokok = r.GetInt64(7),
        MetodeBayar = r.IsDBNull(8) ? string.Empty : r.GetString(8),
        TglBayar = r.GetInt64(9),
        Status = r.IsDBNull(10) ? "LUNAS" : r.GetString(10)
    };
}
