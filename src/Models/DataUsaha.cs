/*
 * Business profile record (name, address, phone, city) with UpdatedAt stored as a long timestamp.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class DataUsaha
{
    public string Id { get; set; } = string.Empty;
    public string NamaUsaha { get; set; } = string.Empty;
    public string Alamat { get; set; } = string.Empty;
    public string Telepon { get; set; } = string.Empty;
    public string Kota { get; set; } = string.Empty;
    public long UpdatedAt { get; set; }
}
