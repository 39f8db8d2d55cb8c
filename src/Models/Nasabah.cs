/*
 * Customer record with national ID number, structured Alamat, phone and creation and update
 * timestamps; Alamat starts as an empty object, not null.
 */
namespace Lanlanex.WPF.Models;

public class Nasabah
{
    public string Id { get; set; } = string.Empty;
    public string Nama { get; set; } = string.Empty;
    public string Nik { get; set; } = string.Empty;
    public Alamat Alamat { get; set; } = new();
    public string NoTelepon { get; set; } = string.Empty;
    public long CreatedAt { get; set; }
    public long UpdatedAt { get; set; }
}
