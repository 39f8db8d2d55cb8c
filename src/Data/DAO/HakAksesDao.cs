/*
 * Stores role permission sets in HakAksesEntity, keyed by role with the permissions held as JSON
 * text, and converts that text to and from HakAksesPermissions with System.Text.Json. Each method
 * opens and disposes its own connection.
 */
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using System.Collections.Generic;
using System.Text.Json;

namespace Lanlanex.WPF.Data.DAO;

public class HakAksesDao
{
    private readonly LanlanexContext _context;

    public HakAksesDao(LanlanexContext context) => _context = context;

    public HakAkses? GetByRole(string role)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // If several rows share a role, whichever row SQLite reads first is returned; null is
        // returned when there is none.
        cmd.CommandText = "SELECT id, role, hakAksesJson FROM HakAksesEntity WHERE role=@role";
        cmd.Parameters.AddWithValue("@role", role);
        using var r = cmd.ExecuteReader();
        if (r.Read())
            return new HakAkses { Id = r.GetString(0), Role = r.GetString(1), HakAksesJson = r.GetString(2) };
        return null;
    }

    public List<HakAkses> GetAll()
    {
        var list = new List<HakAkses>();
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "SELECT id, role, hakAksesJson FROM HakAksesEntity ORDER BY role";
        using var r = cmd.ExecuteReader();
        while (r.Read())
            list.Add(new HakAkses { Id = r.GetString(0), Role = r.GetString(1), HakAksesJson = r.GetString(2) });
        return list;
    }

    public void Save(HakAkses model)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // INSERT OR REPLACE makes Save an upsert: SQLite deletes any row that clashes on a unique
        // key and writes this one, so unlike Insert there is no duplicate-role check.
        cmd.CommandText = @"INSERT OR REPLACE INTO HakAksesEntity (id, role, hakAksesJson)
                VALUES (@id, @role, @json)";
        cmd.Parameters.AddWithValue("@id", model.Id);
        cmd.Parameters.AddWithValue("@role", model.Role);
        cmd.Parameters.AddWithValue("@json", model.HakAksesJson);
        cmd.ExecuteNonQuery();
    }

    public HakAksesPermissions? DeserializePermissions(HakAkses hak)
    {
        // Returns null instead of throwing for a missing model, blank JSON, or text the serializer
        // cannot parse, so callers cannot tell a malformed record from an absent one.
        if (hak == null || string.IsNullOrWhiteSpace(hak.HakAksesJson))
            return null;
        try
        {
            return JsonSerializer.Deserialize<HakAksesPermissions>(hak.HakAksesJson);
        }
        catch
        {
            return null;
        }
    }

    public string SerializePermissions(HakAksesPermissions perms)
    {
        // Indentation only affects readability; both directions use default naming, so property
        // names come back with the same casing.
        return JsonSerializer.Serialize(perms, new JsonSerializerOptions { WriteIndented = true });
    }

    public void Insert(HakAkses hak)
    {
        // The role check and the insert run on separate connections; the check looks at the role
        // only, and any clash on id is left to the database.
        if (GetByRole(hak.Role) != null)
            throw new System.InvalidOperationException($"Role '{hak.Role}' sudah ada");
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        cmd.CommandText = "INSERT INTO HakAksesEntity (id, role, hakAksesJson) VALUES (@id, @role, @json)";
        cmd.Parameters.AddWithValue("@id", hak.Id);
        cmd.Parameters.AddWithValue("@role", hak.Role);
        cmd.Parameters.AddWithValue("@json", hak.HakAksesJson);
        cmd.ExecuteNonQuery();
    }

    public void DeleteByRole(string role)
    {
        using var conn = _context.CreateConnection();
        using var cmd = conn.CreateCommand();
        // Removes every row with this role and raises no error when none match.
        cmd.CommandText = "DELETE FROM HakAksesEntity WHERE role=@role";
        cmd.Parameters.AddWithValue("@role", role);
        cmd.ExecuteNonQuery();
    }
}
