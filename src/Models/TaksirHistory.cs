/*
 * Logs one revaluation of an item, keeping the old and new market price and appraisal, with a note
 * and a creation timestamp.
 */
namespace Lanlanex.WPF.Models;

public class TaksirHistory
{
    public string Id { get; set; } = string.Empty;
    public string IdBarang { get; set; } = string.Empty;
    public long HargaPasarLama { get; set; }
    public long HargaPasarBaru { get; set; }
    public long HargaTaksirLama { get; set; }
    public long HargaTaksirBaru { get; set; }
    public string Keterangan { get; set; } = string.Empty;
    public long CreatedAt { get; set; }
}
