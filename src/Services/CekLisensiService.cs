using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Data.Repositories;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.Services.Infrastructure.Licensing;

namespace Lanlanex.WPF.Services;

/// <summary>
/// Licence state at start: the first run with no licence file starts the trial.
/// </summary>
public class CekLisensiService(LisensiDao lisensiDao, VolumeSerialReader serialReader, DateTimeUtil dt)
{
    public const int TrialHari = 30;

    public Status Execute()
    {
        if (!lisensiDao.FileExists())
        {
            // Without WMI (no machine key) the trial is signed with an empty machine key.
            lisensiDao.InitTrial(serialReader.GetMotherboardSerial() ?? "", dt.DaysFromNow(TrialHari));
            return new Trial(TrialHari);
        }

        // A file that exists but does not verify reads as null and counts as expired, never as a
        // new trial. So does a record of another machine (a licence file copied here).
        var lisensi = lisensiDao.Get();
        var now = dt.Now();
        if (lisensi == null || lisensi.MachineKey != (serialReader.GetMotherboardSerial() ?? "")
            || lisensi.ExpiryDate <= now) return new Expired();
        // Whole days left, truncated as App's notice counts them.
        if (lisensi.IsTrial) return new Trial((int)((lisensi.ExpiryDate - now) / 86_400_000L));
        return new Aktif();
    }
}
