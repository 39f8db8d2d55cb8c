/*
 * Address record of five text parts, from street to province, each defaulting to an empty string
 * rather than null.
 */
namespace Lanlanex.WPF.Models;

public class Alamat
{
    public string Jalan { get; set; } = string.Empty;
    public string Kelurahan { get; set; } = string.Empty;
    public string Kecamatan { get; set; } = string.Empty;
    public string Kota { get; set; } = string.Empty;
    public string Provinsi { get; set; } = string.Empty;
}
