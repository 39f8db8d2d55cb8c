/*
 * Reads hardware identifiers through WMI queries on Windows. GetVolumeSerial returns the serial of
 * one drive letter, while GetMotherboardSerial tries the baseboard serial, then the system product
 * UUID, then the BIOS serial, and returns the first that passes IsValid. Every query failure is
 * swallowed and ends in null.
 */
using System.Management;

namespace Lanlanex.WPF.Services.Infrastructure.Licensing;

public class VolumeSerialReader
{
    /// <summary>
    /// Placeholder values treated as no serial at all; matches are rejected case-insensitively.
    /// </summary>
    private static readonly string[] _defaults =
    [
        "To be filled by O.E.M.", "Default string", "System Serial Number",
        "Not Specified", "None", "N/A", "1234567890", "00000000",
        "System Serial Number", "Serial Number"
    ];

    private static bool IsValid(string? s) =>
        !string.IsNullOrWhiteSpace(s) && s.Length > 5 && !_defaults.Contains(s, StringComparer.OrdinalIgnoreCase);

    public string? GetVolumeSerial(string driveLetter = "D")
    {
        // Only a single letter is accepted, which also limits the value placed into the query to
        // one character.
        if (string.IsNullOrEmpty(driveLetter) || driveLetter.Length != 1 || !char.IsLetter(driveLetter[0]))
            return null;

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT VolumeSerialNumber FROM Win32_LogicalDisk WHERE DeviceID = '" + driveLetter + ":'");
            // Returns on the first result. The volume serial is not passed through IsValid, so any
            // value the system reports is used.
            foreach (var obj in searcher.Get())
            {
                return obj["VolumeSerialNumber"]?.ToString();
            }
        }
        catch { }
        return null;
    }

    public string? GetMotherboardSerial()
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT SerialNumber FROM Win32_BaseBoard");
            foreach (var obj in searcher.Get())
            {
                var serial = obj["SerialNumber"]?.ToString();
                if (IsValid(serial)) return serial;
            }
        }
        catch { }

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT UUID FROM Win32_ComputerSystemProduct");
            foreach (var obj in searcher.Get())
            {
                var uuid = obj["UUID"]?.ToString();
                if (IsValid(uuid)) return uuid;
            }
        }
        catch { }

        try
        {
            using var searcher = new ManagementObjectSearcher(
                "SELECT SerialNumber FROM Win32_BIOS");
            foreach (var obj in searcher.Get())
            {
                var serial = obj["SerialNumber"]?.ToString();
                if (IsValid(serial)) return serial;
            }
        }
        catch { }

        return null;
    }
}
