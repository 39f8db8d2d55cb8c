/*
 * Summarises one transaction type as a count of entries and their summed amount.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class RingkasanTransaksi
{
    public TransaksiJenis Jenis { get; set; }
    public int Count { get; set; }
    public long Total { get; set; }
}
