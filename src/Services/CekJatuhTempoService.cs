/*
 * Counts and lists pledges due today and due within the next seven days, using two GadaiDao
 * queries over ranges built from the current time.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class CekJatuhTempoResult
{
    public int JatuhTempoHariIni { get; set; }
    public int JatuhTempoMingguIni { get; set; }
    /// <summary>
    /// Lists default to empty rather than null.
    /// </summary>
    public List<Gadai> DaftarHariIni { get; set; } = [];
    public List<Gadai> DaftarMingguIni { get; set; } = [];
}

public class CekJatuhTempoService(GadaiDao gadaiDao, DateTimeUtil dt)
{
    public CekJatuhTempoResult Execute()
    {
        long now = dt.Now();
        long startOfDay = dt.StartOfDay(now);
        long endOfDay = dt.EndOfDay(now);
        long endOfWeek = dt.DaysFromNow(7);

        var hariIni = gadaiDao.GetJatuhTempo(startOfDay, endOfDay);
        // The week range starts at now rather than at startOfDay, so its lower bound differs from
        // the day range's.
        var mingguIni = gadaiDao.GetJatuhTempo(now, endOfWeek);

        return new CekJatuhTempoResult
        {
            JatuhTempoHariIni = hariIni.Count,
            JatuhTempoMingguIni = mingguIni.Count,
            DaftarHariIni = hariIni,
            DaftarMingguIni = mingguIni
        };
    }
}
