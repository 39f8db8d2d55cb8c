/*
 * Opens a LanlanexContext on a new file in its own temp folder and checks that the schema has all
 * twelve tables and both seeded roles. It then checks that a second context on the same file
 * leaves the schema and the role count unchanged.
 */
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Data.DAO;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanlanex.Tests;

public class DatabaseTests
{
    [Fact]
    public void FreshDatabase_HasEveryTableAndBothRoles_AndReopeningChangesNothing()
    {
        var dir = Path.Combine(Path.GetTempPath(), "lanlanex-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        var path = Path.Combine(dir, "lanlanex.db");
        var ctx = new LanlanexContext(path);

        string Schema()
        {
            using var conn = ctx.CreateConnection();
            using var cmd = conn.CreateCommand();
            // Joins name:sql of every sqlite_master row, sorted by name, into one string, so two
            // snapshots compare with a single equality.
            cmd.CommandText = "SELECT group_concat(name || ':' || sql, '\n') FROM (SELECT name, sql FROM sqlite_master ORDER BY name)";
            return (string)cmd.ExecuteScalar()!;
        }

        var before = Schema();
        foreach (var table in new[] { "NasabahEntity", "BarangEntity", "GadaiEntity", "PembayaranEntity",
                     "LelangEntity", "TransaksiEntity", "TaksirHistoryEntity", "PinjamanEntity",
                     "PinjamanTransaksiEntity", "DataUsahaEntity", "UserEntity", "HakAksesEntity" })
            Assert.Contains(table + ":CREATE TABLE", before);

        var roles = new HakAksesDao(ctx).GetAll().Select(h => h.Role).ToList();
        Assert.Equal(new[] { "admin", "operator" }, roles);

        var again = new LanlanexContext(path);
        Assert.Equal(before, Schema());
        Assert.Equal(2, new HakAksesDao(again).GetAll().Count);
    }
}
