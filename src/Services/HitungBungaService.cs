/*
 * Computes simple daily interest for a pledge, either from a stored pledge looked up by id or from
 * raw figures; both paths use the same formula and return principal, interest and total owed.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services;

public class HasilBunga
{
    public long Pokok { get; set; }
    public double Bunga { get; set; }
    public long TotalKewajiban { get; set; }
    public int JangkaWaktuHari { get; set; }
    public double PersenBunga { get; set; }
}

public class HitungBungaService(GadaiDao gadaiDao)
{
    public HasilBunga? HitungDariGadai(string idGadai)
    {
        var gadai = gadaiDao.GetById(idGadai);
        // An unknown id gives null rather than an exception.
        if (gadai == null) return null;

        // Bunga is a percent per day: 2,000,000 at 0.2 for 60 days gives 240,000.
        double bunga = gadai.JumlahPinjaman * (gadai.Bunga / 100.0) * gadai.JangkaWaktuHari;

        // TotalKewajiban drops the fractional part of the interest, while the Bunga field keeps
        // it.
        return new HasilBunga
        {
            Pokok = gadai.JumlahPinjaman,
            Bunga = bunga,
            TotalKewajiban = gadai.JumlahPinjaman + (long)bunga,
            JangkaWaktuHari = gadai.JangkaWaktuHari,
            PersenBunga = gadai.Bunga
        };
    }

    public HasilBunga Hitung(long jumlahPinjaman, int jangkaWaktuHari, double persenBunga)
    {
        double bunga = jumlahPinjaman * (persenBunga / 100.0) * jangkaWaktuHari;
        return new HasilBunga
        {
            Pokok = jumlahPinjaman,
            Bunga = bunga,
            TotalKewajiban = jumlahPinjaman + (long)bunga,
            JangkaWaktuHari = jangkaWaktuHari,
            PersenBunga = persenBunga
        };
    }
}
