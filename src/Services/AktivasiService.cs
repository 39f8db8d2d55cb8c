/*
 * Activates a licence. Execute rejects a blank key, reads the machine key and validates the
 * licence key against it with LicenseValidator. Only when all three checks pass does it store the
 * machine key, licence key and expiry through LisensiDao. Each failure returns an AktivasiResult
 * with a message instead of throwing.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.Services.Infrastructure.Licensing;

namespace Lanlanex.WPF.Services;

/// <summary>
/// Sukses defaults to false, so the failure results only need to set Pesan.
/// </summary>
public class AktivasiResult
{
    public bool Sukses { get; set; }
    public string Pesan { get; set; } = string.Empty;
}

/// <summary>
/// Checks a licence key against this machine and saves it when it is valid.
/// </summary>
public class AktivasiService(LisensiDao lisensiDao, LicenseValidator validator, VolumeSerialReader serialReader, DateTimeUtil dt)
{
    public const int Multiplier = 31;
    public const int MasaLisensiHari = 365;
    public const long LifetimeExpiry = 4102444800000L;

    public AktivasiResult Execute(string key)
    {
        if (string.IsNullOrWhiteSpace(key))
            return new AktivasiResult { Pesan = "Masukkan lisensi key" };

        // The same machine key CekLisensiService signs the trial with.
        var machineKey = serialReader.GetMotherboardSerial();
        if (string.IsNullOrEmpty(machineKey))
            return new AktivasiResult { Pesan = "Machine key tidak terbaca, aktivasi tidak bisa dilakukan" };

        if (!validator.Validate(machineKey, key, Multiplier))
            return new AktivasiResult { Pesan = "Lisensi key tidak valid" };

        // A key ending in -LIFETIME gets the fixed LifetimeExpiry; any other valid key expires
        // MasaLisensiHari days from now as DateTimeUtil computes it.
        var expiry = key.EndsWith("-LIFETIME") ? LifetimeExpiry : dt.DaysFromNow(MasaLisensiHari);
        lisensiDao.Simpan(machineKey, key, expiry);
        return new AktivasiResult { Sukses = true, Pesan = "Aktivasi berhasil" };
    }
}
