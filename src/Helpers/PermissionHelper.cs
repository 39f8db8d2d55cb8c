/*
 * Exposes static, bindable permission flags backed by an AksesService that must be assigned to
 * Service first. While Service is null, every flag is false. Each CanAccess property asks the
 * service about one fixed menu key, and the edit, delete and user-management flags pass through
 * the service's own properties.
 */
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.Helpers;

public static class PermissionHelper
{
    public static AksesService? Service { get; set; }

    private static bool Check(string menu) => Service?.CanAccess(menu) ?? false;

    public static bool CanAccessDashboard => Check("dashboard");
    public static bool CanAccessNasabah => Check("nasabah");
    public static bool CanAccessBarang => Check("barang");
    public static bool CanAccessGadai => Check("gadai");
    public static bool CanAccessPinjaman => Check("pinjaman");
    public static bool CanAccessPembayaran => Check("pembayaran");
    public static bool CanAccessLelang => Check("lelang");
    public static bool CanAccessTransaksi => Check("transaksi");
    public static bool CanAccessLaporan => Check("laporan");
    public static bool CanAccessSettings => Check("settings");
    public static bool CanAccessUsers => Check("users");

    public static bool CanEdit => Service?.CanEdit ?? false;
    public static bool CanDelete => Service?.CanDelete ?? false;
    public static bool CanManageUsers => Service?.CanManageUsers ?? false;
}
