/*
 * License record pairing a machine key with its license key, expiry and trial flag.
 */
namespace Lanlanex.WPF.Models;

public class Lisensi
{
    public string MachineKey { get; set; } = string.Empty;
    public string LisensiKey { get; set; } = string.Empty;
    public long ExpiryDate { get; set; }
    public bool IsTrial { get; set; }
}
