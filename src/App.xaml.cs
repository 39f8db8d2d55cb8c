/*
 * Builds the dependency container when the application object is created, installs crash handlers
 * that append to a log under local application data, and then runs startup in a fixed order:
 * theme, default user, modal login, license check with an optional activation dialog, main window,
 * and a license status notification. The database path comes from dbpath.txt when that file
 * exists, otherwise a default file in the same folder, and OnExit resolves it the same way to copy
 * the database to the path named in backupath.txt. Services is assigned in the constructor, and
 * OnStartup resolves everything through it.
 */
using System.IO;
using System.Windows;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.Services.Infrastructure.Licensing;
using Lanlanex.WPF.ViewModels;
using Lanlanex.WPF.Views;

namespace Lanlanex.WPF;

public partial class App : Application
{
    /// <summary>
    /// Static access to the container for code that cannot take constructor injection; null! is
    /// safe to read only after the constructor has assigned it, which happens before OnStartup.
    /// </summary>
    public static IServiceProvider Services { get; private set; } = null!;

    /// <summary>
    /// Fixed crash log location; LogCrash creates the folder on demand rather than relying on it
    /// existing.
    /// </summary>
    private static readonly string _logPath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "lanlanex", "crash.log");

    public App()
    {
        // Tangkap semua unhandled exception agar tidak silent crash
        AppDomain.CurrentDomain.UnhandledException += (_, e) =>
        {
            // ExceptionObject is typed object, so the as-cast can yield null; the ?. accesses
            // below still let the dialog appear with empty text in that case.
            var ex = e.ExceptionObject as Exception;
            LogCrash("AppDomain", ex);
            MessageBox.Show(
                $"Terjadi kesalahan:\n{ex?.Message}\n\nDetail: {ex?.StackTrace}",
                "Lanlanex — Error", MessageBoxButton.OK, MessageBoxImage.Error);
        };
        DispatcherUnhandledException += (_, e) =>
        {
            LogCrash("Dispatcher", e.Exception);
            MessageBox.Show(
                $"Terjadi kesalahan:\n{e.Exception.Message}\n\nDetail: {e.Exception.StackTrace}",
                "Lanlanex — Error", MessageBoxButton.OK, MessageBoxImage.Error);
            // Marking it handled keeps the application running after the dialog instead of letting
            // the dispatcher exception terminate it.
            e.Handled = true;
        };
        TaskScheduler.UnobservedTaskException += (_, e) =>
        {
            LogCrash("Task", e.Exception);
            // Marking the exception observed stops the runtime from escalating an unawaited
            // faulted task after it has been logged.
            e.SetObserved();
        };

        var services = new ServiceCollection();
        // Baca path DB: dari dbpath.txt kalau ada, fallback ke AppData/lanlanex/lanlanex.db.
        var appDir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanlanex");
        var dbCfgPath = Path.Combine(appDir, "dbpath.txt");
        // The file content is trimmed so a trailing newline or space left by an editor does not
        // become part of the path.
        var dbPath = File.Exists(dbCfgPath)
            ? File.ReadAllText(dbCfgPath).Trim()
            : Path.Combine(appDir, "lanlanex.db");
        // The folder must exist before the context receives the path, because the database file is
        // created inside it.
        Directory.CreateDirectory(Path.GetDirectoryName(dbPath)!);
        // The factory captures dbPath, so a single context is created on first resolve and shared
        // by every DAO registered below.
        services.AddSingleton(_ => new LanlanexContext(dbPath));
        // DAOs are singletons, so all of them hold that same shared context for the application's
        // lifetime.
        services.AddSingleton<NasabahDao>();
        services.AddSingleton<BarangDao>();
        services.AddSingleton<GadaiDao>();
        services.AddSingleton<PembayaranDao>();
        services.AddSingleton<LelangDao>();
        services.AddSingleton<TransaksiDao>();
        services.AddSingleton<LisensiDao>();
        services.AddSingleton<TaksirHistoryDao>();
        services.AddSingleton<PinjamanDao>();
        services.AddSingleton<PinjamanTransaksiDao>();
        services.AddSingleton<DataUsahaDao>();
        services.AddSingleton<UserDao>();
        services.AddSingleton<HakAksesDao>();

        services.AddSingleton<IdGenerator>();
        services.AddSingleton<DateTimeUtil>();
        services.AddSingleton<VolumeSerialReader>();
        services.AddSingleton<LicenseValidator>();
        services.AddSingleton<NotificationService>();

        // Transient - instance fresh setiap dipanggil
        services.AddTransient<NotaService>();
        services.AddTransient<NotaPrinter>();
        services.AddTransient<LaporanHtmlService>();
        services.AddTransient<BuatGadaiService>();
        services.AddTransient<BayarGadaiService>();
        services.AddTransient<PerpanjangGadaiService>();
        services.AddTransient<HitungBungaService>();
        services.AddTransient<CekJatuhTempoService>();
        services.AddTransient<DaftarGadaiService>();
        services.AddTransient<ProsesPembayaranService>();
        services.AddTransient<HitungDendaService>();
        services.AddTransient<LoadDashboardService>();
        services.AddTransient<LoadNotifikasiService>();
        services.AddTransient<AktivasiService>();
        services.AddTransient<CekLisensiService>();
        services.AddTransient<TambahNasabahService>();
        services.AddTransient<EditNasabahService>();
        services.AddTransient<HapusNasabahService>();
        services.AddTransient<CariNasabahService>();
        services.AddTransient<DaftarNasabahService>();
        services.AddTransient<TambahBarangService>();
        services.AddTransient<EditBarangService>();
        services.AddTransient<TaksirBarangService>();
        services.AddTransient<AjukanLelangService>();
        services.AddTransient<ProsesLelangService>();
        services.AddTransient<DaftarLelangService>();
        services.AddTransient<CatatTransaksiService>();
        services.AddTransient<LaporanTransaksiService>();
        services.AddTransient<LaporanHarianService>();
        services.AddTransient<LaporanBulananService>();
        services.AddTransient<DaftarBarangGadaianService>();
        services.AddTransient<DaftarNasabahReportService>();
        services.AddTransient<PinjamanService>();
        services.AddTransient<NotaBayarPinjamanService>();
        services.AddTransient<PinjamanPrintService>();
        services.AddTransient<PengambilanJaminanService>();
        services.AddTransient<DataUsahaService>();
        // Unlike the other services these two are singletons, so any state they keep is shared by
        // every view model and window that resolves them.
        services.AddSingleton<UserService>();
        services.AddSingleton<AksesService>();

        // View models and views are transient, so each resolve returns a fresh instance with no
        // state carried over from an earlier screen.
        services.AddTransient<DashboardViewModel>();
        services.AddTransient<NasabahListViewModel>();
        services.AddTransient<NasabahFormViewModel>();
        services.AddTransient<GadaiListViewModel>();
        services.AddTransient<BarangListViewModel>();
        services.AddTransient<PembayaranViewModel>();
        services.AddTransient<LelangListViewModel>();
        services.AddTransient<TransaksiViewModel>();
        services.AddTransient<LaporanViewModel>();
        services.AddTransient<SettingsViewModel>();
        services.AddTransient<HakAksesViewModel>();
        services.AddTransient<UsersViewModel>();
        services.AddTransient<BarangFormViewModel>();
        services.AddTransient<GadaiFormViewModel>();
        services.AddTransient<LelangFormViewModel>();
        services.AddTransient<PinjamanListViewModel>();
        services.AddTransient<PinjamanFormViewModel>();
        services.AddTransient<PinjamanBayarViewModel>();

        services.AddTransient<DashboardView>();
        services.AddTransient<NasabahListView>();
        services.AddTransient<BarangListView>();
        services.AddTransient<GadaiListView>();
        services.AddTransient<PembayaranView>();
        services.AddTransient<LelangListView>();
        services.AddTransient<TransaksiView>();
        services.AddTransient<LaporanView>();
        services.AddTransient<SettingsView>();
        services.AddTransient<HakAksesView>();
        services.AddTransient<UsersView>();
        services.AddTransient<NasabahFormView>();
        services.AddTransient<BarangFormView>();
        services.AddTransient<GadaiFormView>();
        services.AddTransient<LelangFormView>();
        services.AddTransient<PinjamanListView>();
        services.AddTransient<PinjamanFormView>();
        services.AddTransient<PinjamanBayarView>();

        services.AddTransient<MainWindow>();
        services.AddTransient<LoginWindow>();
        services.AddTransient<ActivationWindow>();

        // Registrations are fixed once the provider is built; anything added to the collection
        // afterwards would not be visible through Services.
        Services = services.BuildServiceProvider();
    }

    /// <summary>
    /// Formats the exception and its inner chain recursively, indenting two spaces per level; for
    /// example, an exception with one inner exception prints the outer one unindented, then a "---
    /// Inner ---" marker, then the inner one indented by two spaces. The depth guard stops after
    /// level 5, and null returns an empty string.
    /// </summary>
    private static string ExceptionDetail(Exception ex, int depth = 0)
    {
        if (ex == null || depth > 5) return string.Empty;
        var indent = new string(' ', depth * 2);
        var result = $"{indent}{ex.GetType().Name}: {ex.Message}\n{indent}{ex.StackTrace}";
        if (ex.InnerException != null)
            result += "\n" + indent + "--- Inner ---\n" + ExceptionDetail(ex.InnerException, depth + 1);
        return result;
    }

    /// <summary>
    /// The whole body sits in a try because it runs inside crash handlers; a locked or unwritable
    /// log file must not raise a second exception there.
    /// </summary>
    private static void LogCrash(string source, Exception ex)
    {
        try
        {
            var dir = Path.GetDirectoryName(_logPath);
            if (dir != null) Directory.CreateDirectory(dir);
            // Each entry carries a timestamp and the handler name passed as source, so appended
            // entries from different handlers can be told apart.
            var entry = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {source}:\n{ExceptionDetail(ex)}\n";
            File.AppendAllText(_logPath, entry);
        }
        catch { /* jangan crash di logger */ }
    }

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        try
        {
            // The saved theme is loaded and applied before any window is resolved, so the login
            // window already opens with its resources in place.
            ThemeManager.LoadSavedTheme();
            ThemeManager.SetTheme(ThemeManager.CurrentTheme);

            // Pastikan default user ada di tabel user
            Services.GetRequiredService<UserService>().SeedDefault();

            // Login dulu. OnExplicitShutdown supaya app tidak auto-shutdown ketika LoginWindow ditutup
            // sebelum MainWindow sempat Show.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;
            var login = Services.GetRequiredService<LoginWindow>();
            // Any result other than true, such as closing the dialog, ends the application without
            // reaching the license check.
            if (login.ShowDialog() != true)
            {
                Shutdown();
                return;
            }

            ShutdownMode = ShutdownMode.OnMainWindowClose;
            // The main window is resolved here but shown only after the license check, so the
            // activation dialog can run first.
            var main = Services.GetRequiredService<MainWindow>();

            // Cek lisensi
            var cekLisensi  = Services.GetRequiredService<CekLisensiService>();
            var lisensiResult = cekLisensi.Execute();

            // Only an Expired result forces activation; every other result falls through to
            // showing the main window.
            if (lisensiResult is Lanlanex.WPF.Data.Repositories.Expired)
            {
                var actWindow = Services.GetRequiredService<ActivationWindow>();
                var dialogResult = actWindow.ShowDialog();
                // Declining or closing the activation dialog shuts the application down instead of
                // opening the main window.
                if (dialogResult != true) { Shutdown(); return; }
            }

            main.Show();

            // Info lisensi: success bila aktif, error bila belum aktivasi
            var notif    = Services.GetRequiredService<NotificationService>();
            var lisensiDao = Services.GetRequiredService<LisensiDao>();
            var timeUtil   = Services.GetRequiredService<DateTimeUtil>();
            // The license record is read again here, after any activation dialog, and only to
            // choose the notification text.
            var lisensi    = lisensiDao.Get();
            // Branches are tested in order: no record, expiry at or beyond the lifetime threshold,
            // trial, then an expiry still in the future; a non-trial license whose expiry has
            // already passed matches none of them, so no notification is shown.
            if (lisensi == null)
            {
                notif.ShowError("⚠️ Aplikasi belum diaktivasi. Buka Settings untuk aktivasi.");
            }
            else if (lisensi.ExpiryDate >= 4102444800000L)
            {
                notif.ShowSuccess("✅ Lisensi Lifetime — aktif selamanya");
            }
            else if (lisensi.IsTrial)
            {
                // Expiry and Now share a millisecond unit, so dividing by 86,400,000 gives whole
                // days, truncated by the int cast; 2.5 days left (216,000,000 ms) shows as 2, and
                // a trial already past its expiry gives a negative count.
                var sisa = (int)((lisensi.ExpiryDate - timeUtil.Now()) / (1000L * 60 * 60 * 24));
                // Unix milliseconds are converted to local time so the displayed date matches the
                // user's clock.
                var tgl  = DateTimeOffset.FromUnixTimeMilliseconds(lisensi.ExpiryDate).LocalDateTime;
                notif.Show($"🔑 Trial {sisa} hari — expired {tgl:dd MMM yyyy}. Segera aktivasi.", "info");
            }
            else if (lisensi.ExpiryDate > timeUtil.Now())
            {
                var tgl = DateTimeOffset.FromUnixTimeMilliseconds(lisensi.ExpiryDate).LocalDateTime;
                notif.ShowSuccess($"✅ Lisensi aktif — expired {tgl:dd MMM yyyy}");
            }
        }
        catch (Exception ex)
        {
            // Any startup failure is logged, shown, and ends the application, so it does not stay
            // running without a window.
            LogCrash("Startup", ex);
            MessageBox.Show(
                $"Gagal memulai aplikasi:\n\n{ex.GetType().Name}: {ex.Message}\n\n{ex.StackTrace}",
                "Lanlanex — Startup Error", MessageBoxButton.OK, MessageBoxImage.Error);
            Shutdown();
        }
    }

    protected override void OnExit(ExitEventArgs e)
    {
        base.OnExit(e);
        // Auto-backup DB ke file backup yang sudah disetup di Settings (kalau ada)
        try
        {
            // The path is resolved the same way as in the constructor, so the backup copies the
            // same database file the app used.
            var appDir = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanlanex");
            var cfgDb  = Path.Combine(appDir, "dbpath.txt");
            var dbPath = File.Exists(cfgDb)
                ? File.ReadAllText(cfgDb).Trim()
                : Path.Combine(appDir, "lanlanex.db");
            // Each early return skips the backup silently: no database file, no backup config, or
            // an empty or "-" entry, which turns backup off.
            if (!File.Exists(dbPath)) return;
            var cfgBk = Path.Combine(appDir, "backupath.txt");
            if (!File.Exists(cfgBk)) return;
            var backupPath = File.ReadAllText(cfgBk).Trim();
            if (string.IsNullOrWhiteSpace(backupPath) || backupPath == "-") return;
            // The backup folder is created first because File.Copy does not create missing
            // directories.
            Directory.CreateDirectory(Path.GetDirectoryName(backupPath)!);
            // Pooled connections keep the WAL open; releasing them checkpoints it into the file.
            SqliteConnection.ClearAllPools();
            // Overwriting means each exit replaces the previous backup, so only the latest copy is
            // kept.
            File.Copy(dbPath, backupPath, overwrite: true); // silent, tidak ada dialog
        }
        catch { /* jangan block shutdown */ }
    }
}
