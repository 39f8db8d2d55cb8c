/*
 * Exercises the non-pawn loan flow: building an instalment plan in PinjamanFormViewModel, saving
 * and reopening it through PinjamanListViewModel, and paying instalments through
 * PinjamanBayarViewModel. Loans come either from PinjamanService.BuatPinjaman or from rows
 * inserted straight into PinjamanDao, which lets a test fix the loan date and the fine rate.
 * Results are checked against the stored loan and its PinjamanTransaksiDao rows. Interest, fine
 * and remaining principal are traced by hand in each assertion.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanlanex.Tests;

public class PinjamanTests
{
    /// <summary>
    /// Milliseconds in one day. Loan dates are Unix milliseconds, as the UtcNow arithmetic below
    /// shows.
    /// </summary>
    private const long Hari = 86400000L;

    /// <summary>
    /// Inserts one customer and one item with fixed Ids straight through the DAOs, bypassing form
    /// checks, and returns those Ids for the loan calls.
    /// </summary>
    private static (string IdNasabah, string IdBarang) Seed(IServiceProvider sp)
    {
        sp.GetRequiredService<NasabahDao>().Insert(new Nasabah { Id = "NSB1", Nama = "Budi", Nik = "3201", NoTelepon = "0812" });
        sp.GetRequiredService<BarangDao>().Insert(new Barang { Id = "BRG1", Nama = "Motor", Kategori = KategoriBarang.KENDARAAN });
        return ("NSB1", "BRG1");
    }

    [Fact]
    public void NewLoan_ShowsFlatAndDecliningPlan_SavesKeterangan_AndOpensFromList()
    {
        using var sp = TestApp.Create();
        var (idNasabah, idBarang) = Seed(sp);
        var form = sp.GetRequiredService<PinjamanFormViewModel>();
        form.SetNasabah(idNasabah, "Budi");
        form.SetBarang(idBarang, "Motor");
        form.Jumlah = 1_200_000;
        form.BungaPersen = 2;
        form.JangkaWaktu = 3;

        // Flat method: 2 percent of the full 1,200,000 is 24,000 each period, so 3 periods total
        // 72,000.
        Assert.Equal(new long[] { 24_000, 24_000, 24_000 }, form.JadwalAngsuran.Select(a => a.JumlahBunga));
        Assert.Equal(72_000, form.TotalBunga);
        // Setting Metode recomputes the schedule at once. The declining method charges 2 percent
        // on the balance still owed: 1,200,000, 800,000 and 400,000 give 24,000, 16,000 and 8,000,
        // totalling 48,000. Principal stays at 1,200,000 / 3 = 400,000 per period.
        form.Metode = MetodeBunga.MENURUN;
        Assert.Equal(new long[] { 24_000, 16_000, 8_000 }, form.JadwalAngsuran.Select(a => a.JumlahBunga));
        Assert.Equal(new long[] { 400_000, 400_000, 400_000 }, form.JadwalAngsuran.Select(a => a.JumlahPokok));
        Assert.Equal(48_000, form.TotalBunga);

        form.Keterangan = "BPKB asli";
        form.SimpanCommand.Execute(null);
        Assert.StartsWith("✅", form.HasilMessage);
        // After the first save the form is in edit mode. The single-row check at the end confirms
        // that the later save updates this loan rather than inserting a second one.
        Assert.True(form.IsEdit);

        var list = sp.GetRequiredService<PinjamanListViewModel>();
        string? dibuka = null;
        list.NavigateTo = id => dibuka = id;
        list.LoadCommand.Execute(null);
        // The list does not open a form itself; it hands the loan Id to NavigateTo, and the test
        // passes that Id to LoadForEdit on a fresh form.
        list.EditCommand.Execute(Assert.Single(list.PinjamanList));

        var opened = sp.GetRequiredService<PinjamanFormViewModel>();
        opened.LoadForEdit(dibuka!);
        Assert.Equal((1_200_000L, MetodeBunga.MENURUN, 3, "BPKB asli"),
            (opened.Jumlah, opened.Metode, opened.JangkaWaktu, opened.Keterangan));
        // The reopened form rebuilds the schedule from the stored method, so the total is the
        // declining 48,000, not the flat 72,000.
        Assert.Equal(48_000, opened.TotalBunga);

        opened.Keterangan = "BPKB diganti";
        opened.SimpanCommand.Execute(null);
        var stored = sp.GetRequiredService<PinjamanDao>().GetById(dibuka!)!;
        Assert.Equal(("BPKB diganti", StatusPinjaman.AKTIF), (stored.Keterangan, stored.Status));
        Assert.Single(sp.GetRequiredService<PinjamanDao>().GetAll());
    }

    [Fact]
    public void NewLoan_WithoutCustomerOrAmount_SavesNothingAndSaysWhy()
    {
        using var sp = TestApp.Create();
        var (idNasabah, idBarang) = Seed(sp);
        var form = sp.GetRequiredService<PinjamanFormViewModel>();
        form.Jumlah = 500_000;
        form.JangkaWaktu = 2;

        // Amount and term are valid at this point, so the refusal is about the missing customer
        // alone.
        form.SimpanCommand.Execute(null);
        Assert.Equal("❌ Error: Pilih nasabah terlebih dahulu", form.HasilMessage);

        form.SetNasabah(idNasabah, "Budi");
        form.SetBarang(idBarang, "Motor");
        form.Jumlah = 0;
        form.SimpanCommand.Execute(null);
        Assert.Equal("❌ Error: Jumlah pinjaman harus > 0", form.HasilMessage);
        // Neither refused save leaves a loan behind.
        Assert.Empty(sp.GetRequiredService<PinjamanDao>().GetAll());
    }

    [Fact]
    public void Payment_OfLateInstalment_ChargesFineAndRecordsIt()
    {
        using var sp = TestApp.Create();
        var (idNasabah, idBarang) = Seed(sp);
        // Daily loan dated 10 days and an hour ago: instalment 1 fell due 9 days and an hour ago.
        var tgl = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - 10 * Hari - 3600000L;
        sp.GetRequiredService<PinjamanDao>().Insert(new PinjamanNonGadai
        {
            Id = "PJM1", IdNasabah = idNasabah, IdBarang = idBarang, NomorPinjaman = "PJ-1",
            JumlahPinjaman = 1_000_000, BungaPersen = 1, DendaPerHari = 0.5, Periode = PeriodeBunga.HARIAN,
            Metode = MetodeBunga.MENETAP, JangkaWaktu = 5, Status = StatusPinjaman.AKTIF,
            TglPinjaman = tgl, TglJatuhTempo = tgl + 5 * Hari
        });

        var vm = sp.GetRequiredService<PinjamanBayarViewModel>();
        vm.LoadPinjaman("PJM1");
        // A daily loan of 1,000,000 over 5 periods gives 200,000 principal per instalment and 1
        // percent interest of 10,000. Nine late days give a 9,000 fine, or 1,000 a day, which is
        // 0.5 percent of the 200,000 principal instalment. The bill is 200,000 + 10,000 + 9,000 =
        // 219,000.
        Assert.Equal((200_000L, 10_000L, 9L, 9_000L, 219_000L),
            (vm.AngsuranPokok, vm.AngsuranBunga, vm.HariTerlambat, vm.Denda, vm.TotalTagihan));

        vm.BayarCommand.Execute(null);
        var t = Assert.Single(sp.GetRequiredService<PinjamanTransaksiDao>().GetByIdPinjaman("PJM1"));
        // The fine is stored apart from principal, and the balance drops by principal alone:
        // 1,000,000 − 200,000 = 800,000.
        Assert.Equal((1, 219_000L, 9_000L, 200_000L, 800_000L),
            (t.AngsuranKe, t.JumlahBayar, t.Denda, t.PokokBayar, t.SisaPokok));
        Assert.Single(vm.RiwayatAngsuran);
        // A receipt becomes printable once a payment is recorded. Four instalments remain, so the
        // loan stays active.
        Assert.True(vm.CanCetak);
        Assert.Equal(StatusPinjaman.AKTIF, sp.GetRequiredService<PinjamanDao>().GetById("PJM1")!.Status);
    }

    [Fact]
    public void Payment_ThatClearsPrincipal_MarksLoanLunas_AndFurtherPaymentIsRefused()
    {
        using var sp = TestApp.Create();
        var (idNasabah, idBarang) = Seed(sp);
        // The arguments here are amount, interest percent, period, method and then number of
        // instalments, as the numbers in the next test bear out. With a single instalment, one
        // payment clears the 300,000 principal.
        var p = sp.GetRequiredService<PinjamanService>().BuatPinjaman(
            idNasabah, idBarang, 300_000, 5, PeriodeBunga.BULANAN, MetodeBunga.MENETAP, 1, 0);

        var vm = sp.GetRequiredService<PinjamanBayarViewModel>();
        vm.LoadPinjaman(p.Id);
        vm.BayarCommand.Execute(null);
        Assert.Contains("Pinjaman lunas", vm.HasilMessage);
        var stored = sp.GetRequiredService<PinjamanDao>().GetById(p.Id)!;
        Assert.Equal(StatusPinjaman.LUNAS, stored.Status);
        Assert.NotNull(stored.TglLunas);

        // A second payment on a paid-off loan is refused, and no transaction row is added.
        vm.BayarCommand.Execute(null);
        Assert.Equal("❌ Error: Pinjaman sudah lunas — tidak bisa dibayar lagi", vm.HasilMessage);
        Assert.Single(sp.GetRequiredService<PinjamanTransaksiDao>().GetByIdPinjaman(p.Id));
    }

    [Fact]
    public void Payment_TwiceInARow_RecordsTheNextInstalment_AndAnotherLoanHasNoReceipt()
    {
        using var sp = TestApp.Create();
        var (idNasabah, idBarang) = Seed(sp);
        var p = sp.GetRequiredService<PinjamanService>().BuatPinjaman(
            idNasabah, idBarang, 1_000_000, 3, PeriodeBunga.BULANAN, MetodeBunga.MENURUN, 4, 0);
        // This loan has the same date as the first one and no fine rate, so nothing is late when
        // it is loaded below.
        sp.GetRequiredService<PinjamanDao>().Insert(new PinjamanNonGadai
        {
            Id = "PJM2", IdNasabah = idNasabah, IdBarang = idBarang, NomorPinjaman = "PJ-2", JumlahPinjaman = 500_000,
            BungaPersen = 1, Periode = PeriodeBunga.BULANAN, JangkaWaktu = 2, Status = StatusPinjaman.AKTIF, TglPinjaman = p.TglPinjaman
        });

        var vm = sp.GetRequiredService<PinjamanBayarViewModel>();
        vm.LoadPinjaman(p.Id);
        vm.BayarCommand.Execute(null);
        // Each payment repays 1,000,000 / 4 = 250,000 of principal. The second payment charges 3
        // percent of the remaining 750,000, which is 22,500, and leaves 500,000. Index 1 is taken
        // as the second instalment, so the rows come back in instalment order.
        vm.BayarCommand.Execute(null);
        var t = sp.GetRequiredService<PinjamanTransaksiDao>().GetByIdPinjaman(p.Id)[1];
        Assert.Equal((2, 250_000L, 22_500L, 500_000L), (t.AngsuranKe, t.PokokBayar, t.BungaBayar, t.SisaPokok));
        Assert.True(vm.CanCetak);

        // Loading a loan with no payments turns printing off again on the same view model. Its
        // first bill is 250,000 principal plus 1 percent of 500,000, which is 5,000, and
        // JumlahDibayar starts at the full 255,000.
        vm.LoadPinjaman("PJM2");
        Assert.False(vm.CanCetak);
        Assert.Equal((255_000L, 255_000L), (vm.TotalTagihan, vm.JumlahDibayar));
    }

    [Fact]
    public void BarangTglKeluar_IsStoredByUpdate_AndReadBackByEveryQuery()
    {
        using var sp = TestApp.Create();
        Seed(sp);
        var dao = sp.GetRequiredService<BarangDao>();
        var barang = dao.GetById("BRG1")!;
        // Seed never sets TglKeluar, so it reads back as 0.
        Assert.Equal(0, barang.TglKeluar);

        barang.TglKeluar = 1_700_000_000_000;
        dao.Update(barang);
        // The value is read back through GetById, GetAll and Search, so each of these queries has
        // to map the column.
        Assert.Equal(1_700_000_000_000, dao.GetById("BRG1")!.TglKeluar);
        Assert.Equal(1_700_000_000_000, Assert.Single(dao.GetAll()).TglKeluar);
        Assert.Equal(1_700_000_000_000, Assert.Single(dao.Search("Motor")).TglKeluar);
    }
}
