/*
 * Plain settable record with no change notification; its text fields start empty instead of null,
 * and both amounts start at zero.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Satu baris riwayat pembayaran.
/// </summary>
public class RiwayatPembayaranItem
{
    public string Id          { get; set; } = string.Empty;
    public string TglDisplay  { get; set; } = string.Empty;
    public string Status      { get; set; } = string.Empty;
    public string Metode      { get; set; } = string.Empty;
    /// <summary>
    /// Amounts are whole numbers held as long, so fractional values cannot be stored.
    /// </summary>
    public long   JumlahBayar { get; set; }
    public long   Denda       { get; set; }
}
