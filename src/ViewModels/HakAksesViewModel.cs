/*
 * Edits role permissions. DaftarRole holds the HakAkses records, and selecting one deserializes
 * its JSON into Izin, which the check boxes change in place until Simpan serializes it back and
 * saves the record. Roles can also be added with default permissions, renamed or deleted. After
 * each of these, Load(string) reloads the list so the affected role, or the first one, is
 * selected. Renaming also moves users with the old role name to the new one through UserService.
 * Each command reports its result or any exception in HasilMessage.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.ViewModels;

public partial class HakAksesViewModel : ObservableObject
{
    private readonly HakAksesDao _hakAksesDao;
    private readonly UserService _userService;
    private readonly IdGenerator _idGen;
    private readonly NotificationService _notif;

    public ObservableCollection<HakAkses> DaftarRole { get; } = new();

    [ObservableProperty] private HakAkses? _selectedRole;
    /// <summary>
    /// The selected role's flags; the check boxes bind to Izin.Menu.* and Izin.Aksi.*.
    /// </summary>
    [ObservableProperty] private HakAksesPermissions _izin = new();
    [ObservableProperty] private bool _isAddOpen;
    [ObservableProperty] private string _namaRoleBaru = string.Empty;
    [ObservableProperty] private bool _isRenameOpen;
    [ObservableProperty] private string _namaRoleRename = string.Empty;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;

    public HakAksesViewModel(HakAksesDao hakAksesDao, UserService userService, IdGenerator idGen, NotificationService notif)
    {
        _hakAksesDao = hakAksesDao;
        _userService = userService;
        _idGen = idGen;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    /// <summary>
    /// No selection, or JSON that cannot be read, gives the defaults of a new HakAksesPermissions.
    /// Izin is replaced here, so unsaved check box changes are lost when the selection changes.
    /// </summary>
    partial void OnSelectedRoleChanged(HakAkses? value)
        => Izin = (value == null ? null : _hakAksesDao.DeserializePermissions(value)) ?? new HakAksesPermissions();

    /// <summary>
    /// Reloads the roles and selects the given one, else the one selected before, else the first.
    /// </summary>
    public void Load() => Load(SelectedRole?.Role);

    private void Load(string? role)
    {
        DaftarRole.Clear();
        foreach (var h in _hakAksesDao.GetAll())
            DaftarRole.Add(h);
        // Roles are matched by exact name. With a null or missing name the first role is chosen;
        // with no roles left the selection becomes null, which resets Izin to defaults.
        SelectedRole = DaftarRole.FirstOrDefault(h => h.Role == role) ?? DaftarRole.FirstOrDefault();
    }

    [RelayCommand]
    private void Simpan()
    {
        try
        {
            if (SelectedRole == null) throw new InvalidOperationException("Pilih role terlebih dahulu");
            // Only the selected record's JSON changes before saving; Izin is the object the check
            // boxes wrote into.
            SelectedRole.HakAksesJson = _hakAksesDao.SerializePermissions(Izin);
            _hakAksesDao.Save(SelectedRole);
            HasilMessage = $"✅ Hak akses {SelectedRole.Role} disimpan";
            _notif.ShowSuccess("✅ Hak akses disimpan");
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void OpenAdd()
    {
        NamaRoleBaru = string.Empty;
        IsAddOpen = true;
    }

    [RelayCommand]
    private void CancelAdd() => IsAddOpen = false;

    [RelayCommand]
    private void TambahRole()
    {
        try
        {
            var nama = NamaRoleBaru.Trim();
            // The name is trimmed first, so a name of only spaces is rejected.
            if (string.IsNullOrEmpty(nama)) throw new ArgumentException("Nama role harus diisi");
            // A new role starts with the defaults of HakAksesPermissions.
            _hakAksesDao.Insert(new HakAkses
            {
                Id = _idGen.NewId("AKS"),
                Role = nama,
                HakAksesJson = _hakAksesDao.SerializePermissions(new HakAksesPermissions())
            });
            // The add panel closes only after Insert succeeds; on an error it stays open with the
            // typed name.
            IsAddOpen = false;
            HasilMessage = $"✅ Role {nama} ditambahkan";
            _notif.ShowSuccess("✅ Role ditambahkan");
            Load(nama);
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void OpenRename()
    {
        if (SelectedRole == null) return;
        NamaRoleRename = SelectedRole.Role;
        IsRenameOpen = true;
    }

    [RelayCommand]
    private void CancelRename() => IsRenameOpen = false;

    [RelayCommand]
    private void RenameRole()
    {
        try
        {
            if (SelectedRole == null) throw new InvalidOperationException("Pilih role terlebih dahulu");
            var lama = SelectedRole.Role;
            var baru = NamaRoleRename.Trim();
            if (string.IsNullOrEmpty(baru)) throw new ArgumentException("Nama role harus diisi");
            // An unchanged name skips every write but still closes the panel and reports success.
            if (baru != lama)
            {
                // Save is INSERT OR REPLACE, which would drop another role holding the new name.
                if (_hakAksesDao.GetByRole(baru) != null)
                    throw new InvalidOperationException($"Role '{baru}' sudah ada");
                // Saving with the same Id and the new name replaces the stored record. It keeps
                // the JSON held in SelectedRole, not any unsaved check box edits in Izin.
                _hakAksesDao.Save(new HakAkses { Id = SelectedRole.Id, Role = baru, HakAksesJson = SelectedRole.HakAksesJson });
                // Users are moved only after the role record is saved; each keeps its Id and
                // Username and gets the new role name.
                foreach (var u in _userService.GetAll().Where(u => u.Role == lama))
                    _userService.UpdateUser(u.Id, u.Username, baru);
            }
            IsRenameOpen = false;
            HasilMessage = $"✅ Role {lama} diganti menjadi {baru}";
            _notif.ShowSuccess("✅ Role diganti");
            Load(baru);
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void Hapus()
    {
        try
        {
            if (SelectedRole == null) throw new InvalidOperationException("Pilih role terlebih dahulu");
            var nama = SelectedRole.Role;
            // Deletion goes by role name, and users holding that name are not changed here.
            // AksesService.LoadForRole gives a role with no record the default permissions.
            _hakAksesDao.DeleteByRole(nama);
            HasilMessage = $"✅ Role {nama} dihapus";
            _notif.ShowSuccess("✅ Role dihapus");
            // Passing null selects the first remaining role.
            Load(null);
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }
}
