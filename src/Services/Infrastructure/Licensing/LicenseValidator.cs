/*
 * Checks a license key against one derived from the machine key and a multiplier; a "-LIFETIME"
 * suffix is removed before comparing. The derivation removes hyphens and spaces from the machine
 * key, folds each remaining character into a running hash, keeps the low 31 bits and writes them
 * as "PEG-" plus eight uppercase hex digits.
 */
using System.Security.Cryptography;

namespace Lanlanex.WPF.Services.Infrastructure.Licensing;

public class LicenseValidator
{
    public bool Validate(string machineKey, string licenseKey, int multiplier)
    {
        if (string.IsNullOrEmpty(machineKey) || string.IsNullOrEmpty(licenseKey))
            return false;

        if (licenseKey.EndsWith("-LIFETIME"))
        {
            var baseKey = licenseKey.Replace("-LIFETIME", "");
            var validKey = ComputeLicense(machineKey, multiplier);
            return baseKey == validKey;
        }

        var key = ComputeLicense(machineKey, multiplier);
        return licenseKey == key;
    }

    private static string ComputeLicense(string machineKey, int multiplier)
    {
        long hash = 0;
        var normalized = machineKey.Replace("-", "").Replace(" ", "");
        foreach (var c in normalized)
            hash = hash * multiplier + (int)c;
        return $"PEG-{hash & 0x7FFFFFFF:X8}";
    }
}
