/*
 * Role permissions. HakAkses stores a role with its rights as raw JSON text, and
 * HakAksesPermissions, with its Menu and Aksi parts, is the typed shape that JSON maps to through
 * the System.Text.Json property names. DefaultHakAkses supplies ready JSON for the admin and
 * operator roles.
 */
using System.Text.Json.Serialization;

namespace Lanlanex.WPF.Models;

public class HakAkses
{
    public string Id { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public string HakAksesJson { get; set; } = string.Empty;
}

public class HakAksesPermissions
{
    [JsonPropertyName("menu")]
    public HakAksesMenu Menu { get; set; } = new();

    [JsonPropertyName("aksi")]
    public HakAksesAksi Aksi { get; set; } = new();
}

/// <summary>
/// The initializers act as fallbacks when a key is absent from the JSON: every menu defaults to
/// visible except settings and users.
/// </summary>
public class HakAksesMenu
{
    [JsonPropertyName("dashboard")]
    public bool Dashboard { get; set; } = true;

    [JsonPropertyName("nasabah")]
    public bool Nasabah { get; set; } = true;

    [JsonPropertyName("barang")]
    public bool Barang { get; set; } = true;

    [JsonPropertyName("gadai")]
    public bool Gadai { get; set; } = true;

    [JsonPropertyName("pinjaman")]
    public bool Pinjaman { get; set; } = true;

    [JsonPropertyName("pembayaran")]
    public bool Pembayaran { get; set; } = true;

    [JsonPropertyName("lelang")]
    public bool Lelang { get; set; } = true;

    [JsonPropertyName("transaksi")]
    public bool Transaksi { get; set; } = true;

    [JsonPropertyName("laporan")]
    public bool Laporan { get; set; } = true;

    [JsonPropertyName("settings")]
    public bool Settings { get; set; } = false;

    [JsonPropertyName("users")]
    public bool Users { get; set; } = false;
}

/// <summary>
/// All actions default to denied, so an omitted key never grants edit, delete or user management.
/// </summary>
public class HakAksesAksi
{
    [JsonPropertyName("edit")]
    public bool Edit { get; set; } = false;

    [JsonPropertyName("hapus")]
    public bool Hapus { get; set; } = false;

    [JsonPropertyName("kelola_user")]
    public bool KelolaUser { get; set; } = false;
}

public static class DefaultHakAkses
{
    public static readonly string Admin = """
        {"menu":{"dashboard":true,"nasabah":true,"barang":true,"gadai":true,"pinjaman":true,"pembayaran":true,"lelang":true,"transaksi":true,"laporan":true,"settings":true,"users":true},"aksi":{"edit":true,"hapus":true,"kelola_user":true}}
        """;

    /// <summary>
    /// Same menus as Admin except settings and users, and of the actions only edit is granted.
    /// </summary>
    public static readonly string Operator = """
        {"menu":{"dashboard":true,"nasabah":true,"barang":true,"gadai":true,"pinjaman":true,"pembayaran":true,"lelang":true,"transaksi":true,"laporan":true,"settings":false,"users":false},"aksi":{"edit":true,"hapus":false,"kelola_user":false}}
        """;
}
