/*
 * Receipt data for one transaction: loan amount, interest, fees, fine and total paid, with its
 * kind held in JenisNota. TglJatuhTempo and Keterangan are nullable, so a receipt may carry
 * neither.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class Nota
{
    public string Id { get; set; } = string.Empty;
    public string NomorBon { get; set; } = string.Empty;
    public string NasabahNama { get; set; } = string.Empty;
    public string BarangNama { get; set; } = string.Empty;
    public JenisNota JenisNota { get; set; }
    public long JumlahPinjaman { get; set; }
    public double Bunga { get; set; }
    public long BiayaAdmin { get; set; }
    public long BiayaProvisi { get; set; }
    public long Denda { get; set; }
    public long TotalBayar { get; set; }
    public long TglTransaksi { get; set; }
    public long? TglJatuhTempo { get; set; }
    public string? Keterangan { get; set; }
}
