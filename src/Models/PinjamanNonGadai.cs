/*
 * Non-pawn loan record as created by PinjamanService. Interest is a percentage per Periode,
 * charged by Metode over JangkaWaktu periods, and Periode starts as BULANAN when it is not set.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Models;

public class PinjamanNonGadai
{
    public string Id { get; set; } = string.Empty;
    public string IdNasabah { get; set; } = string.Empty;
    public string IdBarang { get; set; } = string.Empty;
    public string NomorPinjaman { get; set; } = string.Empty;
    public long JumlahPinjaman { get; set; }
    public double BungaPersen { get; set; }
    public double DendaPerHari { get; set; }
    public PeriodeBunga Periode { get; set; } = PeriodeBunga.BULANAN;
    public MetodeBunga Metode { get; set; }
    public int JangkaWaktu { get; set; }
    public long BiayaAdmin { get; set; }
    public StatusPinjaman Status { get; set; }
    public long TglPinjaman { get; set; }
    public long TglJatuhTempo { get; set; }
    public long? TglLunas { get; set; }
    public string Keterangan { get; set; } = string.Empty;
    /// <summary>
    /// One decimal place in the current culture; for example 2.5, MENURUN and BULANAN give "2.5%
    /// MENURUN - BULANAN".
    /// </summary>
    public string BungaLabel => $"{BungaPersen:F1}% {Metode} - {Periode}";
    public string TglPinjamanDisplay => DateTimeOffset.FromUnixTimeMilliseconds(TglPinjaman).LocalDateTime.ToString("dd/MM/yyyy");
}
