/*
 * Payment against a pawn contract (IdGadai): amount, fine, status, method and payment time in
 * epoch milliseconds.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class Pembayaran
{
    public string Id { get; set; } = string.Empty;
    public string IdGadai { get; set; } = string.Empty;
    public long JumlahBayar { get; set; }
    public long Denda { get; set; }
    public PembayaranStatus Status { get; set; }
    public long TglBayar { get; set; }
    public string MetodeBayar { get; set; } = string.Empty;
}
