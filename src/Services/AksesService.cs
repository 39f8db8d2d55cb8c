using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services;

/// <summary>
/// The rights of the logged-in user's role, read once at login and kept for the session.
/// </summary>
public class AksesService(HakAksesDao hakAksesDao)
{
    private HakAksesPermissions _izin = new();

    /// <summary>
    /// A role with no record, or with JSON that cannot be read, gets the defaults of a new
    /// HakAksesPermissions.
    /// </summary>
    public void LoadForRole(string role)
    {
        var hak = hakAksesDao.GetByRole(role);
        _izin = (hak == null ? null : hakAksesDao.DeserializePermissions(hak)) ?? new HakAksesPermissions();
    }

    /// <summary>
    /// Menu names are the JSON names of HakAksesMenu; an unknown name has no access.
    /// </summary>
    public bool CanAccess(string menu) => menu switch
    {
        "dashboard" => _izin.Menu.Dashboard,
        "nasabah" => _izin.Menu.Nasabah,
        "barang" => _izin.Menu.Barang,
        "gadai" => _izin.Menu.Gadai,
        "pinjaman" => _izin.Menu.Pinjaman,
        "pembayaran" => _izin.Menu.Pembayaran,
        "lelang" => _izin.Menu.Lelang,
        "transaksi" => _izin.Menu.Transaksi,
        "laporan" => _izin.Menu.Laporan,
        "settings" => _izin.Menu.Settings,
        "users" => _izin.Menu.Users,
        _ => false
    };

    public bool CanEdit => _izin.Aksi.Edit;
    public bool CanDelete => _izin.Aksi.Hapus;
    public bool CanManageUsers => _izin.Aksi.KelolaUser;
}
