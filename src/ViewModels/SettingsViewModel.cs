/*
 * Edits the business profile, the backup destination, the theme and the licence, and shows the
 * licence status. Load fills the profile from the business data service, reads the backup path
 * from a text file under the local application data folder, reads a machine key through the serial
 * reader, and formats the licence status. Each command reports through HasilMessage, adds a
 * notification on success, and turns any exception into a message. A successful activation clears
 * the entered key and refreshes the status.
 */
using System.IO;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.Services.Infrastructure.Licensing;

namespace Lanlanex.WPF.ViewModels;

public partial class SettingsViewModel : ObservableObject
{
    /// <summary>
    /// The file App.OnExit reads the backup destination from.
    /// </summary>
    private static readonly string _backupCfgPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanlanex", "backupath.txt");

    private readonly DataUsahaService _dataUsahaService;
    private readonly LisensiDao _lisensiDao;
    private readonly AktivasiService _aktivasi;
    private readonly VolumeSerialReader _serialReader;
    private readonly DateTimeUtil _dt;
    private readonly NotificationService _notif;

    [ObservableProperty] private bool _isDarkMode;
    [ObservableProperty] private string _namaUsaha = string.Empty;
    [ObservableProperty] private string _alamat = string.Empty;
    [ObservableProperty] private string _telepon = string.Empty;
    [ObservableProperty] private string _kota = string.Empty;
    [ObservableProperty] private string _backupPath = string.Empty;
    [ObservableProperty] private string _statusLisensi = string.Empty;
    [ObservableProperty] private string _machineKey = string.Empty;
    [ObservableProperty] private string _lisensiKey = string.Empty;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;

    public SettingsViewModel(DataUsahaService dataUsahaService, LisensiDao lisensiDao, AktivasiService aktivasi,
        VolumeSerialReader serialReader, DateTimeUtil dt, NotificationService notif)
    {
        _dataUsahaService = dataUsahaService;
        _lisensiDao = lisensiDao;
        _aktivasi = aktivasi;
        _serialReader = serialReader;
        _dt = dt;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    /// <summary>
    /// SetTheme touches the running WPF application, so only the switch (set by the view after
    /// Load) reaches it.
    /// </summary>
    partial void OnIsDarkModeChanged(bool value)
        => ThemeManager.SetTheme(value ? ThemeManager.DarkTheme : ThemeManager.LightTheme);

    public void Load()
    {
        var data = _dataUsahaService.Get();
        NamaUsaha = data.NamaUsaha;
        Alamat = data.Alamat;
        Telepon = data.Telepon;
        Kota = data.Kota;
        // A missing file means no path. The stored text is trimmed, the same way SimpanBackup
        // trims it before writing.
        BackupPath = File.Exists(_backupCfgPath) ? File.ReadAllText(_backupCfgPath).Trim() : string.Empty;
        // A placeholder text is shown when the serial cannot be read.
        MachineKey = _serialReader.GetMotherboardSerial() ?? "(tidak terbaca)";
        MuatStatusLisensi();
    }

    private void MuatStatusLisensi()
    {
        var lic = _lisensiDao.Get();
        // default is used only when lic is null, and in that case the status never prints exp.
        var exp = lic == null ? default : DateTimeOffset.FromUnixTimeMilliseconds(lic.ExpiryDate).LocalDateTime;
        // The cases are tested in order: no row, lifetime (expiry at or beyond LifetimeExpiry),
        // expired (expiry at or before _dt.Now()), trial, then active. A trial whose date has
        // passed therefore shows as expired, not as trial.
        StatusLisensi = lic == null ? "⚠️ Belum diaktivasi"
            : lic.ExpiryDate >= AktivasiService.LifetimeExpiry ? "✅ Lisensi Lifetime"
            : lic.ExpiryDate <= _dt.Now() ? $"❌ Kedaluwarsa per {exp:dd/MM/yyyy}"
            : lic.IsTrial ? $"🔑 Trial sampai {exp:dd/MM/yyyy}"
            : $"✅ Lisensi aktif sampai {exp:dd/MM/yyyy}";
    }

    [RelayCommand]
    private void SimpanDataUsaha()
    {
        try
        {
            // Get returns the stored row, so its id is kept and the row is overwritten.
            var data = _dataUsahaService.Get();
            data.NamaUsaha = NamaUsaha;
            data.Alamat = Alamat;
            data.Telepon = Telepon;
            data.Kota = Kota;
            // Save receives the object Get returned, with only the four profile fields changed.
            _dataUsahaService.Save(data);
            HasilMessage = "✅ Data usaha disimpan";
            _notif.ShowSuccess("✅ Data usaha disimpan");
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void SimpanBackup()
    {
        try
        {
            // "-" or an empty path turns the backup on exit off.
            var path = BackupPath.Trim();
            // The folder is created first because WriteAllText fails when the directory is
            // missing; CreateDirectory does nothing if the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(_backupCfgPath)!);
            // The trimmed text is written as it is, including "-" or an empty string; only the
            // message below treats those values differently.
            File.WriteAllText(_backupCfgPath, path);
            HasilMessage = string.IsNullOrEmpty(path) || path == "-"
                ? "✅ Backup otomatis dimatikan"
                : $"✅ Database di-backup ke {path} saat aplikasi ditutup";
            _notif.ShowSuccess("✅ Pengaturan backup disimpan");
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void Aktivasi()
    {
        try
        {
            // Trimmed so that spaces around a pasted key do not reach the service.
            var result = _aktivasi.Execute(LisensiKey.Trim());
            // A refused key is a normal result rather than an exception: the typed key stays in
            // the box and the status is not reloaded.
            if (!result.Sukses)
            {
                HasilMessage = $"❌ {result.Pesan}";
                return;
            }
            LisensiKey = string.Empty;
            HasilMessage = $"✅ {result.Pesan}";
            _notif.ShowSuccess("✅ Aktivasi berhasil");
            // The status is read again after activation, so the display follows the stored
            // licence.
            MuatStatusLisensi();
        }
        catch (Exception ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }
}
