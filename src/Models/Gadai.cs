/*
 * Pawn contract data in two shapes. Gadai is the stored record keyed by customer and item ids,
 * while GadaiWithDetails flattens the same contract with customer and item fields plus display
 * strings for lists. All times are Unix epoch milliseconds, and the display properties convert
 * them to local time as dd/MM/yyyy.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class Gadai
{
    public string Id { get; set; } = string.Empty;
    public string IdNasabah { get; set; } = string.Empty;
    public string IdBarang { get; set; } = string.Empty;
    public string NomorBon { get; set; } = string.Empty;
    public string NasabahNama { get; set; } = string.Empty;
    public long JumlahPinjaman { get; set; }
    public double Bunga { get; set; }
    public double DendaPerHari { get; set; }
    public int JangkaWaktuHari { get; set; }
    public long BiayaAdmin { get; set; }
    public long BiayaProvisi { get; set; }
    public GadaiStatus Status { get; set; }
    public long TglGadai { get; set; }
    public long TglJatuhTempo { get; set; }
    /// <summary>
    /// Nullable, so a contract can exist with no settlement time recorded.
    /// </summary>
    public long? TglPelunasan { get; set; }
}

public class GadaiWithDetails
{
    public string Id { get; set; } = string.Empty;
    public string IdNasabah { get; set; } = string.Empty;
    public string IdBarang { get; set; } = string.Empty;
    public string NomorBon { get; set; } = string.Empty;
    public string NasabahNama { get; set; } = string.Empty;
    public string NasabahTelepon { get; set; } = string.Empty;
    public string BarangNama { get; set; } = string.Empty;
    public string BarangKategori { get; set; } = string.Empty;
    public long JumlahPinjaman { get; set; }
    public double Bunga { get; set; }
    public double DendaPerHari { get; set; }
    public int JangkaWaktuHari { get; set; }
    public GadaiStatus Status { get; set; }
    public long TglGadai { get; set; }
    public long TglJatuhTempo { get; set; }
    public long? TglPelunasan { get; set; }
    public long BarangHargaTaksir { get; set; }
    /// <summary>
    /// Plain settable value; nothing in this class derives it from the loan amount, so whoever
    /// fills the object decides what it holds.
    /// </summary>
    public long Sisa { get; set; }
    /// <summary>
    /// Shows the enum member name as it is declared in GadaiStatus, not a separate label.
    /// </summary>
    public string StatusDisplay => Status.ToString();
    public string TglGadaiDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglGadai).LocalDateTime.ToString("dd/MM/yyyy");
    public string TglJatuhTempoDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglJatuhTempo).LocalDateTime.ToString("dd/MM/yyyy");
}
