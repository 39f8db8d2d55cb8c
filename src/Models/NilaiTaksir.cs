/*
 * Valuation of an item: market price, appraised price, condition and notes.
 */
namespace Lanlanex.WPF.Models;

public class NilaiTaksir
{
    public long HargaPasar { get; set; }
    public long HargaTaksir { get; set; }
    public string Kondisi { get; set; } = string.Empty;
    public string Catatan { get; set; } = string.Empty;
}
