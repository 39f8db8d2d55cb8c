/*
 * Returns the ServiceProvider that every test resolves its objects from. The caller owns the
 * provider and disposes it, as the tests do with using var. A new GUID-named folder per call gives
 * each test its own database, so no test sees another's rows. Lifetimes decide what is shared: the
 * context, DAOs, infrastructure helpers, UserService and AksesService exist once per provider,
 * while the other services and every view model are built anew on each request.
 */
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.Services.Infrastructure.Licensing;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Lanlanex.Tests;

/// <summary>
/// The classes joined as App.xaml.cs joins them (App itself is a WPF type and cannot load here),
/// over a fresh SQLite file in a temp folder.
/// </summary>
public static class TestApp
{
    public static ServiceProvider Create()
    {
        // The "N" format gives 32 hex digits without hyphens. A new GUID per call keeps test
        // classes, which xUnit runs in parallel by default, from opening the same file.
        var dir = Path.Combine(Path.GetTempPath(), "lanlanex-tests", Guid.NewGuid().ToString("N"));
        // CreateDirectory also creates the parent lanlanex-tests folder if needed, and does
        // nothing for folders that already exist.
        Directory.CreateDirectory(dir);
        var dbPath = Path.Combine(dir, "lanlanex.db");

        var s = new ServiceCollection();
        // The factory runs only when the context is first requested. It captures this call's
        // dbPath, so each provider points at its own file.
        s.AddSingleton(_ => new LanlanexContext(dbPath));
        // As singletons, all DAOs in one provider are built once and reuse the single context
        // registered above.
        s.AddSingleton<NasabahDao>();
        s.AddSingleton<BarangDao>();
        s.AddSingleton<GadaiDao>();
        s.AddSingleton<PembayaranDao>();
        s.AddSingleton<LelangDao>();
        s.AddSingleton<TransaksiDao>();
        s.AddSingleton<LisensiDao>();
        s.AddSingleton<TaksirHistoryDao>();
        s.AddSingleton<PinjamanDao>();
        s.AddSingleton<PinjamanTransaksiDao>();
        s.AddSingleton<DataUsahaDao>();
        s.AddSingleton<UserDao>();
        s.AddSingleton<HakAksesDao>();

        s.AddSingleton<IdGenerator>();
        s.AddSingleton<DateTimeUtil>();
        s.AddSingleton<VolumeSerialReader>();
        s.AddSingleton<LicenseValidator>();
        s.AddSingleton<NotificationService>();

        // Transient services are built anew on every resolve, including each injection into
        // another object, so any state they hold does not carry over between requests.
        s.AddTransient<NotaService>();
        s.AddTransient<NotaPrinter>();
        s.AddTransient<LaporanHtmlService>();
        s.AddTransient<BuatGadaiService>();
        s.AddTransient<BayarGadaiService>();
        s.AddTransient<PerpanjangGadaiService>();
        s.AddTransient<HitungBungaService>();
        s.AddTransient<CekJatuhTempoService>();
        s.AddTransient<DaftarGadaiService>();
        s.AddTransient<ProsesPembayaranService>();
        s.AddTransient<HitungDendaService>();
        s.AddTransient<LoadDashboardService>();
        s.AddTransient<LoadNotifikasiService>();
        s.AddTransient<AktivasiService>();
        s.AddTransient<CekLisensiService>();
        s.AddTransient<TambahNasabahService>();
        s.AddTransient<EditNasabahService>();
        s.AddTransient<HapusNasabahService>();
        s.AddTransient<CariNasabahService>();
        s.AddTransient<DaftarNasabahService>();
        s.AddTransient<TambahBarangService>();
        s.AddTransient<EditBarangService>();
        s.AddTransient<TaksirBarangService>();
        s.AddTransient<AjukanLelangService>();
        s.AddTransient<ProsesLelangService>();
        s.AddTransient<DaftarLelangService>();
        s.AddTransient<CatatTransaksiService>();
        s.AddTransient<LaporanTransaksiService>();
        s.AddTransient<LaporanHarianService>();
        s.AddTransient<LaporanBulananService>();
        s.AddTransient<DaftarBarangGadaianService>();
        s.AddTransient<DaftarNasabahReportService>();
        s.AddTransient<PinjamanService>();
        s.AddTransient<NotaBayarPinjamanService>();
        s.AddTransient<PinjamanPrintService>();
        s.AddTransient<PengambilanJaminanService>();
        s.AddTransient<DataUsahaService>();
        // Unlike the other services, these two are singletons, so whatever they hold lasts for the
        // life of the provider.
        s.AddSingleton<UserService>();
        s.AddSingleton<AksesService>();

        // The tests rely on view models being transient: each GetRequiredService call for a form
        // or list yields a new, empty instance.
        s.AddTransient<DashboardViewModel>();
        s.AddTransient<NasabahListViewModel>();
        s.AddTransient<NasabahFormViewModel>();
        s.AddTransient<GadaiListViewModel>();
        s.AddTransient<BarangListViewModel>();
        s.AddTransient<PembayaranViewModel>();
        s.AddTransient<LelangListViewModel>();
        s.AddTransient<TransaksiViewModel>();
        s.AddTransient<LaporanViewModel>();
        s.AddTransient<SettingsViewModel>();
        s.AddTransient<HakAksesViewModel>();
        s.AddTransient<UsersViewModel>();
        s.AddTransient<BarangFormViewModel>();
        s.AddTransient<GadaiFormViewModel>();
        s.AddTransient<LelangFormViewModel>();
        s.AddTransient<PinjamanListViewModel>();
        s.AddTransient<PinjamanFormViewModel>();
        s.AddTransient<PinjamanBayarViewModel>();
        // Disposing the returned provider disposes the disposable instances it created, including
        // the singletons.
        return s.BuildServiceProvider();
    }
}
