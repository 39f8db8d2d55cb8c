/*
 * Exercises login, role rights, the user and role screens, the settings screen and the licence
 * check, each test on a fresh TestApp provider. The licence tests sit in a separate class that
 * deletes license.json before and after each test. The settings test removes the backup-path file
 * it writes in a finally block, because both files live under LocalApplicationData rather than in
 * the per-test provider.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Data.Repositories;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.Services.Infrastructure.Licensing;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanlanex.Tests;

public class AksesUsersSettingsTests
{
    [Fact]
    public void Login_RightPasswordGivesUser_WrongPasswordGivesNull()
    {
        using var sp = TestApp.Create();
        var users = sp.GetRequiredService<UserService>();
        // SeedDefault creates the admin account whose password the next line logs in with; a wrong
        // password yields null rather than an exception.
        users.SeedDefault();
        Assert.Equal("admin", users.Login("admin", "admin123")?.Role);
        Assert.Null(users.Login("admin", "salah"));
    }

    [Fact]
    public void AksesService_AdminHasEveryRight_OperatorNoSettingsUsersOrDelete()
    {
        using var sp = TestApp.Create();
        var akses = sp.GetRequiredService<AksesService>();
        var menus = new[] { "dashboard", "nasabah", "barang", "gadai", "pinjaman", "pembayaran", "lelang", "transaksi", "laporan" };

        // Admin reaches all nine menus plus settings and users.
        akses.LoadForRole("admin");
        Assert.All(menus.Append("settings").Append("users"), m => Assert.True(akses.CanAccess(m)));
        Assert.True(akses.CanEdit && akses.CanDelete && akses.CanManageUsers);

        // LoadForRole replaces the flags on the same AksesService, so the operator checks below
        // see no admin rights left over.
        akses.LoadForRole("operator");
        Assert.All(menus, m => Assert.True(akses.CanAccess(m)));
        Assert.False(akses.CanAccess("settings") || akses.CanAccess("users"));
        Assert.True(akses.CanEdit);
        Assert.False(akses.CanDelete || akses.CanManageUsers);
    }

    [Fact]
    public void Users_AddsUserThatCanLogIn_AndRefusesEmptyUsernameOrPassword()
    {
        using var sp = TestApp.Create();
        var vm = sp.GetRequiredService<UsersViewModel>();
        // Load fills DaftarRole from the two seeded roles, in the order admin, operator.
        vm.Load();
        Assert.Equal(new[] { "admin", "operator" }, vm.DaftarRole);

        vm.Username = "kasir";
        vm.Password = "rahasia1";
        vm.Role = "operator";
        // The view model does not clear Password after Tambah, so it is still set for the next
        // attempts.
        vm.TambahCommand.Execute(null);
        Assert.Contains(vm.DaftarUser, u => u.Username == "kasir" && u.Role == "operator");
        Assert.NotNull(sp.GetRequiredService<UserService>().Login("kasir", "rahasia1"));

        // Password is still rahasia1 here, so only the blank username is refused.
        vm.Username = " ";
        vm.TambahCommand.Execute(null);
        Assert.Contains("Username harus diisi", vm.HasilMessage);
        vm.Username = "kasir2";
        vm.Password = "";
        vm.TambahCommand.Execute(null);
        Assert.Contains("Password harus diisi", vm.HasilMessage);
        // Exactly one user remains, kasir. Neither refused attempt saved anything, and this
        // provider holds no default account because SeedDefault is not called.
        Assert.Single(sp.GetRequiredService<UserService>().GetAll());
    }

    [Fact]
    public void HakAkses_SavesRoleFlagsUnderSameId_AndReportsDuplicateRole()
    {
        using var sp = TestApp.Create();
        var vm = sp.GetRequiredService<HakAksesViewModel>();
        vm.Load();
        // Selecting operator loads its flags into Izin. Turning on the settings menu and the Hapus
        // action, then saving, must keep the row's Id AKS-OPR.
        vm.SelectedRole = vm.DaftarRole.Single(h => h.Role == "operator");
        vm.Izin.Menu.Settings = true;
        vm.Izin.Aksi.Hapus = true;
        vm.SimpanCommand.Execute(null);

        Assert.Equal("AKS-OPR", sp.GetRequiredService<HakAksesDao>().GetByRole("operator")!.Id);
        var akses = sp.GetRequiredService<AksesService>();
        akses.LoadForRole("operator");
        // AksesService reads the saved flags: settings and delete are now allowed, users still is
        // not.
        Assert.True(akses.CanAccess("settings") && akses.CanDelete);
        Assert.False(akses.CanAccess("users"));

        vm.OpenAddCommand.Execute(null);
        vm.NamaRoleBaru = "admin";
        // A new role with an existing name is refused, and the count stays at the two seeded
        // roles.
        vm.TambahRoleCommand.Execute(null);
        Assert.Contains("sudah ada", vm.HasilMessage);
        Assert.Equal(2, sp.GetRequiredService<HakAksesDao>().GetAll().Count);
    }

    [Fact]
    public void Settings_SavesBusinessDataUnderSameId_AndBackupPath()
    {
        // The backup path is kept in this file outside the database, so the test deletes it in
        // finally.
        var cfg = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanlanex", "backupath.txt");
        using var sp = TestApp.Create();
        var vm = sp.GetRequiredService<SettingsViewModel>();
        vm.Load();
        var id = sp.GetRequiredService<DataUsahaService>().Get().Id;
        vm.NamaUsaha = "Gadai Jaya";
        vm.Kota = "Bandung";
        // Saving business data keeps the row's existing Id.
        vm.SimpanDataUsahaCommand.Execute(null);
        var data = sp.GetRequiredService<DataUsahaService>().Get();
        Assert.Equal((id, "Gadai Jaya", "Bandung"), (data.Id, data.NamaUsaha, data.Kota));

        try
        {
            // The spaces around the path are trimmed before it is written, and a newly resolved
            // SettingsViewModel reads the same path back in Load.
            vm.BackupPath = " /tmp/lanlanex-backup/lanlanex.db ";
            vm.SimpanBackupCommand.Execute(null);
            Assert.Equal("/tmp/lanlanex-backup/lanlanex.db", File.ReadAllText(cfg));
            var again = sp.GetRequiredService<SettingsViewModel>();
            again.Load();
            Assert.Equal("/tmp/lanlanex-backup/lanlanex.db", again.BackupPath);
        }
        finally { File.Delete(cfg); }
    }
}

/// <summary>
/// LisensiDao's file path is static, so every test that touches license.json sits in this class
/// (xunit runs one class's tests one after another) and starts and ends without the file.
/// </summary>
public class LisensiTests : IDisposable
{
    /// <summary>
    /// The license.json under LocalApplicationData that LisensiDao reads and writes; it is one file
    /// per machine, shared by every test here.
    /// </summary>
    private static readonly string _file = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "lanlanex", "license.json");

    public LisensiTests()
    {
        // The directory is created first so that File.Delete finds it on a machine where it does
        // not exist yet.
        Directory.CreateDirectory(Path.GetDirectoryName(_file)!);
        File.Delete(_file);
    }

    public void Dispose() => File.Delete(_file);

    [Fact]
    public void CekLisensi_NoFileStartsTrial()
    {
        using var sp = TestApp.Create();
        // With no file, Execute starts a trial of TrialHari days and writes it, so the DAO then
        // returns a trial record.
        Assert.Equal(new Trial(CekLisensiService.TrialHari), sp.GetRequiredService<CekLisensiService>().Execute());
        Assert.True(sp.GetRequiredService<LisensiDao>().Get()!.IsTrial);
    }

    [Fact]
    public void CekLisensi_TrialWithDaysLeft_ExpiredRecord_AndUnverifiedFile()
    {
        using var sp = TestApp.Create();
        var dao = sp.GetRequiredService<LisensiDao>();
        var now = sp.GetRequiredService<DateTimeUtil>().Now();
        var cek = sp.GetRequiredService<CekLisensiService>();

        // The trial record's machine is the serial from VolumeSerialReader, or an empty string
        // when that yields null.
        var mesin = sp.GetRequiredService<VolumeSerialReader>().GetMotherboardSerial() ?? "";

        // The trial ends 5 days and 1 hour from now, 435,600,000 ms, which Execute reports as 5
        // days left.
        dao.InitTrial(mesin, now + 5 * 86_400_000L + 3_600_000L);
        Assert.Equal(new Trial(5), cek.Execute());

        // Clears the stored record before the next trial is written.
        dao.HapusAktivasi();
        // An end one second in the past reads as expired.
        dao.InitTrial(mesin, now - 1000);
        Assert.IsType<Expired>(cek.Execute());

        // A signed full licence of another machine, copied here, is expired too.
        dao.Simpan("ANOTHER-MACHINE-0001", "BUKAN-KEY", now + 200 * 86_400_000L);
        Assert.IsType<Expired>(cek.Execute());

        // A file that does not verify is expired and is not replaced by a new trial.
        File.WriteAllText(_file, "{}");
        Assert.IsType<Expired>(cek.Execute());
        Assert.Equal("{}", File.ReadAllText(_file));
    }

    [Fact]
    public void Aktivasi_RefusesWrongAndEmptyKey_AndSavesNothing()
    {
        using var sp = TestApp.Create();
        var vm = sp.GetRequiredService<SettingsViewModel>();
        // A malformed key is refused with a ❌ message.
        vm.LisensiKey = "SALAH-1234";
        vm.AktivasiCommand.Execute(null);
        Assert.StartsWith("❌", vm.HasilMessage);

        // AktivasiService itself refuses an empty key, and neither refusal creates license.json,
        // which the constructor deleted.
        var empty = sp.GetRequiredService<AktivasiService>().Execute("");
        Assert.False(empty.Sukses);
        Assert.Equal("Masukkan lisensi key", empty.Pesan);
        Assert.False(File.Exists(_file));
    }
}
