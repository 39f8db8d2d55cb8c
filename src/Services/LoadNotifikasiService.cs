/*
 * Builds the notification list with at most two items: a WARNING with the count of pledges due
 * today and an INFO with the count due within seven days. Each is added only when its count is
 * above zero, so an empty list means nothing is due.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class LoadNotifikasiService(GadaiDao gadaiDao, DateTimeUtil dt)
{
    public List<NotifikasiItem> Execute()
    {
        long now = dt.Now();
        var notifikasi = new List<NotifikasiItem>();

        // Gadai jatuh tempo hari ini
        var jatuhTempoHariIni = gadaiDao.GetJatuhTempo(dt.StartOfDay(now), dt.EndOfDay(now));
        if (jatuhTempoHariIni.Count > 0)
        {
            notifikasi.Add(new NotifikasiItem
            {
                Pesan = $"{jatuhTempoHariIni.Count} gadai jatuh tempo hari ini",
                Tipe = "WARNING"
            });
        }

        // Gadai jatuh tempo minggu ini
        var jatuhTempoMinggu = gadaiDao.GetJatuhTempo(now, dt.DaysFromNow(7));
        // The week query starts at now, so its count can overlap with the day count above.
        if (jatuhTempoMinggu.Count > 0)
        {
            notifikasi.Add(new NotifikasiItem
            {
                Pesan = $"{jatuhTempoMinggu.Count} gadai jatuh tempo minggu ini",
                Tipe = "INFO"
            });
        }

        return notifikasi;
    }

}

/// <summary>
/// Tipe is a plain string rather than an enum, and this service sets only the two listed values.
/// </summary>
public class NotifikasiItem
{
    public string Pesan { get; set; } = string.Empty;
    public string Tipe { get; set; } = "INFO"; // INFO, WARNING
}
