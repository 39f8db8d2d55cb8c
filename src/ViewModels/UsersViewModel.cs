/*
 * Backs the user-management page. Load rebuilds the user list from UserService and the role list
 * from HakAksesDao. Four commands add a user, change a user's name and role, change a password, or
 * delete a user, all through UserService. Selecting a user copies its name and role into the edit
 * fields, which the commands then read. Each command reports its outcome in HasilMessage instead
 * of throwing, and a successful add, update or delete reloads both lists.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// A user as the list shows it, without the password hash.
/// </summary>
public record UserItem(string Id, string Username, string Role, string TglDibuat);

public partial class UsersViewModel : ObservableObject
{
    private readonly UserService _userService;
    private readonly HakAksesDao _hakAksesDao;
    private readonly NotificationService _notif;

    /// <summary>
    /// Rebuilt in place by Load, so bindings keep the same collection instance.
    /// </summary>
    public ObservableCollection<UserItem> DaftarUser { get; } = new();
    /// <summary>
    /// Role names in the order HakAksesDao.GetAll returns them; the Role edit field is set from
    /// these.
    /// </summary>
    public ObservableCollection<string> DaftarRole { get; } = new();

    [ObservableProperty] private UserItem? _selectedUser;
    [ObservableProperty] private string _username = string.Empty;
    [ObservableProperty] private string _role = string.Empty;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;

    /// <summary>
    /// Handed over by the view from its PasswordBox, which cannot be bound.
    /// </summary>
    public string Password { get; set; } = string.Empty;

    public UsersViewModel(UserService userService, HakAksesDao hakAksesDao, NotificationService notif)
    {
        _userService = userService;
        _hakAksesDao = hakAksesDao;
        _notif = notif;
    }

    /// <summary>
    /// HasResult is true exactly while HasilMessage is non-empty, so clearing the message, as Baru
    /// does, turns it off.
    /// </summary>
    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    partial void OnSelectedUserChanged(UserItem? value)
    {
        // Deselecting leaves Username and Role as they are; Baru clears Username itself.
        if (value == null) return;
        Username = value.Username;
        Role = value.Role;
    }

    public void Load()
    {
        DaftarUser.Clear();
        // CreatedAt is Unix milliseconds, shown in the machine's local time as dd/MM/yyyy HH:mm.
        foreach (var u in _userService.GetAll())
            DaftarUser.Add(new UserItem(u.Id, u.Username, u.Role,
                DateTimeOffset.FromUnixTimeMilliseconds(u.CreatedAt).LocalDateTime.ToString("dd/MM/yyyy HH:mm")));
        DaftarRole.Clear();
        foreach (var h in _hakAksesDao.GetAll())
            DaftarRole.Add(h.Role);
        // Role is only filled when it is empty, so a role chosen before a reload survives; on
        // first load it becomes the first role listed.
        if (string.IsNullOrEmpty(Role) && DaftarRole.Count > 0) Role = DaftarRole[0];
    }

    [RelayCommand]
    private void Baru()
    {
        // Role and Password are left untouched, so a new user starts with the last chosen role.
        SelectedUser = null;
        Username = string.Empty;
        HasilMessage = string.Empty;
    }

    [RelayCommand]
    private void Tambah()
    {
        try
        {
            // The checks run in this order, so a blank username is reported even when a password
            // is set. The username is trimmed, but the password is passed on exactly as typed.
            if (string.IsNullOrWhiteSpace(Username)) throw new ArgumentException("Username harus diisi");
            if (string.IsNullOrWhiteSpace(Password)) throw new ArgumentException("Password harus diisi");
            _userService.Create(Username.Trim(), Password, Role);
            HasilMessage = $"✅ User {Username.Trim()} ditambahkan";
            _notif.ShowSuccess("✅ User ditambahkan");
            // The reload comes after the message is set, so the new user appears in DaftarUser.
            Load();
        }
        catch (Exception ex)
        {
            // Also catches the UNIQUE constraint of a username that already exists.
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void Ubah()
    {
        try
        {
            // Ubah changes name and role only; the password goes through GantiPassword.
            if (SelectedUser == null) throw new InvalidOperationException("Pilih user terlebih dahulu");
            if (string.IsNullOrWhiteSpace(Username)) throw new ArgumentException("Username harus diisi");
            // The user is found by the Id of the selection, so the username itself may change.
            _userService.UpdateUser(SelectedUser.Id, Username.Trim(), Role);
            HasilMessage = $"✅ User {Username.Trim()} diperbarui";
            _notif.ShowSuccess("✅ User diperbarui");
            Load();
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void GantiPassword()
    {
        try
        {
            if (SelectedUser == null) throw new InvalidOperationException("Pilih user terlebih dahulu");
            if (string.IsNullOrWhiteSpace(Password)) throw new ArgumentException("Password harus diisi");
            // No reload follows, since UserItem carries nothing that the password change alters.
            _userService.UpdatePassword(SelectedUser.Id, Password);
            HasilMessage = $"✅ Password {SelectedUser.Username} diganti";
            _notif.ShowSuccess("✅ Password diganti");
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
            if (SelectedUser == null) throw new InvalidOperationException("Pilih user terlebih dahulu");
            // DeleteUser silently keeps the logged-in user, so that case is told here.
            if (SelectedUser.Id == UserService.CurrentUser?.Id)
                throw new InvalidOperationException("User yang sedang login tidak bisa dihapus");
            // The name is read before the delete so the message can still show it.
            var nama = SelectedUser.Username;
            _userService.DeleteUser(SelectedUser.Id);
            HasilMessage = $"✅ User {nama} dihapus";
            _notif.ShowSuccess("✅ User dihapus");
            Load();
        }
        catch (Exception ex)
        {
            // Every error, including the refusals thrown above, becomes the message text prefixed
            // with ❌.
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }
}
