/*
 * Checks the dashboard, transaction ledger and report view models against one shared seed: two
 * customers, three items, a pawn paid off today, a pawn due today and a non-pawn loan. The due
 * pawn is inserted straight through GadaiDao. Because it bypasses BuatGadaiService, it shows in
 * counts, totals and alerts but not in the ledger, which holds only the paid-off pawn's three
 * entries.
 */
using System.Text.RegularExpressions;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanlanex.Tests;

public class DashboardLaporanTests
{
    /// <summary>
    /// Seed hands back the provider so each test disposes it with using.
    /// </summary>
    private record Data(ServiceProvider Sp, Nasabah Budi, Gadai Lunas, PinjamanNonGadai Pinjaman);

    /// <summary>
    /// Budi: a 1,500,000 pawn paid off today in two payments and a 5,000,000 loan. Siti: a
    /// 2,000,000 pawn taken 30 days ago and due today (bon BN-JT).
    /// </summary>
    private static Data Seed()
    {
        var sp = TestApp.Create();
        var tambahNasabah = sp.GetRequiredService<TambahNasabahService>();
        var budi = tambahNasabah.Execute(new Nasabah { Nama = "Budi", Nik = "111" });
        var siti = tambahNasabah.Execute(new Nasabah { Nama = "Siti", Nik = "222" });
        // Every item is valued at 10,000,000, so no loan here reaches the 80% market-price cap of
        // 8,000,000.
        foreach (var nama in new[] { "Cincin", "Laptop", "Motor" })
            sp.GetRequiredService<BarangDao>().Insert(new Barang
                { Id = "BRG-" + nama, Nama = nama, NilaiTaksir = new NilaiTaksir { HargaPasar = 10_000_000 } });

        var lunas = sp.GetRequiredService<BuatGadaiService>().Execute(budi.Id, "BRG-Cincin", 1_500_000, 30);
        var bayar = sp.GetRequiredService<ProsesPembayaranService>();
        // The 500,000 and 1,000,000 payments cover the 1,500,000 principal exactly, and
        // ProsesPembayaranService reports the pawn lunas on the second one.
        bayar.Execute(lunas.Id, 500_000, "TUNAI");
        Assert.True(bayar.Execute(lunas.Id, 1_000_000, "TUNAI").IsLunas);

        var dt = sp.GetRequiredService<DateTimeUtil>();
        long now = dt.Now();
        // Inserted directly so the due date can be the end of today, 30 days after TglGadai; no
        // ledger entry is written for it.
        sp.GetRequiredService<GadaiDao>().Insert(new Gadai
        {
            Id = "GDI-JT", IdNasabah = siti.Id, IdBarang = "BRG-Laptop", NomorBon = "BN-JT",
            JumlahPinjaman = 2_000_000, Bunga = 0.1, JangkaWaktuHari = 30, Status = GadaiStatus.AKTIF,
            TglGadai = now - 30 * 86_400_000L, TglJatuhTempo = dt.EndOfDay(now)
        });
        var pinjaman = sp.GetRequiredService<PinjamanService>().BuatPinjaman(
            budi.Id, "BRG-Motor", 5_000_000, 2, PeriodeBunga.BULANAN, MetodeBunga.MENETAP, 10, 0);
        return new Data(sp, budi, lunas, pinjaman);
    }

    [Fact]
    public void Dashboard_LoadsFiguresAlertsAndLatestTransactions_AndNavigatesByTag()
    {
        var d = Seed();
        using var sp = d.Sp;
        var vm = sp.GetRequiredService<DashboardViewModel>();
        Assert.Equal(0, vm.Statistik.TotalNasabah); // the constructor loads nothing

        vm.LoadCommand.Execute(null);

        var s = vm.Statistik;
        // One active and one paid pawn, one active loan, and the inserted pawn due today.
        Assert.Equal((2, 1, 1, 1, 0, 1, 2), (s.TotalNasabah, s.GadaiAktif, s.GadaiLunas, s.PinjamanAktif,
            s.PinjamanLunas, s.JatuhTempoHariIni, s.TotalBarangGadai));
        // The paid-off pawn drops out, leaving 2,000,000 + 5,000,000.
        Assert.Equal(2_000_000 + 5_000_000, s.TotalPinjaman);
        // Receipts are the two payments. Pawn outlay counts both pawns, paid or not: 1,500,000 +
        // 2,000,000. The remaining pawn balance adds 2,000,000 × 0.1% × 30 = 60,000.
        Assert.Equal((1_500_000L, 3_500_000L, 5_000_000L), (s.PenerimaanGadai, s.PengeluaranGadai, s.PengeluaranPinjaman));
        Assert.Equal(2_000_000 + 60_000, s.SisaGadai); // 0.1 % a day over 30 days
        // Sorted first, since only the mix of entry types is checked, not their order.
        Assert.Equal(new[] { "BAYAR", "BAYAR", "GADAI" },
            s.TransaksiTerbaru.Select(t => t.Jenis.ToString()).OrderBy(j => j));
        // The same due-today pawn is counted both for today and for this week.
        Assert.Equal(new[] { "WARNING:1 gadai jatuh tempo hari ini", "INFO:1 gadai jatuh tempo minggu ini" },
            vm.Notifikasi.Select(n => n.Tipe + ":" + n.Pesan));

        var tags = new List<string>();
        // NavigateTo is replaced by a list's Add so the tags the commands pass can be read back.
        vm.NavigateTo = tags.Add;
        vm.GoToNasabahCommand.Execute(null);
        vm.GoToGadaiCommand.Execute(null);
        vm.GoToPinjamanCommand.Execute(null);
        Assert.Equal(new[] { "nasabah", "gadai", "pinjaman" }, tags);
    }

    [Fact]
    public void Transaksi_OpensOnToday_ListsTheDaysLedgerWithSummary_AndAnotherDayIsEmpty()
    {
        var d = Seed();
        using var sp = d.Sp;
        var vm = sp.GetRequiredService<TransaksiViewModel>();

        // TglMulai and TglAkhir start at today, so this loads today's ledger.
        vm.LoadCommand.Execute(null);

        Assert.Equal(3, vm.DaftarTransaksi.Count);
        Assert.All(vm.DaftarTransaksi, t => Assert.Equal(d.Lunas.Id, t.IdGadai));
        // Payments: 500,000 + 1,000,000 = 1,500,000 in two entries; the single GADAI entry carries
        // the 1,500,000 loan.
        Assert.Equal(new[] { "BAYAR:2:1500000", "GADAI:1:1500000" },
            vm.Ringkasan.Select(r => $"{r.Jenis}:{r.Count}:{r.Total}").OrderBy(x => x));

        // Both ends move to yesterday, before anything in the ledger was recorded, so the list and
        // summary come back empty.
        vm.TglMulai = vm.TglAkhir = vm.TglMulai.AddDays(-1);
        vm.LoadCommand.Execute(null);
        Assert.Empty(vm.DaftarTransaksi);
        Assert.Empty(vm.Ringkasan);
    }

    [Fact]
    public void Laporan_TotalsAndDailyPerNasabahAndActivePawnHtml_HoldTheirRows()
    {
        var d = Seed();
        using var sp = d.Sp;
        var vm = sp.GetRequiredService<LaporanViewModel>();
        vm.LoadCommand.Execute(null);
        // Three ledger entries, 1,500,000 paid and one new pawn on the chosen day.
        Assert.Equal((3, 1_500_000L, 1), (vm.Harian.TotalTransaksi, vm.Harian.TotalPembayaran, vm.Harian.GadaiBaru));
        Assert.Equal(1_500_000, vm.Bulanan.TotalPembayaran);

        var harian = vm.GenerateHarianHtml();
        Assert.Contains($"Periode: {vm.TanggalHarian:dd MMMM yyyy}", harian);
        Assert.Contains("Gadai baru - Cincin", harian);
        // One row per payment, both paid in cash.
        Assert.Equal(2, Regex.Matches(harian, "Pembayaran - TUNAI").Count);

        var perNasabah = vm.GeneratePerNasabahHtml(d.Budi);
        Assert.Contains(d.Lunas.NomorBon, perNasabah);
        Assert.Contains(d.Pinjaman.NomorPinjaman, perNasabah);
        // Siti's bon must not appear in Budi's report.
        Assert.DoesNotContain("BN-JT", perNasabah);

        var aktif = vm.GenerateGadaiAktifHtml();
        Assert.Contains("BN-JT", aktif);
        Assert.Contains("0.10%", aktif); // Bunga 0.1 % per hari, stored as a percent
        // Only active pawns are listed, so the paid-off bon is absent.
        Assert.DoesNotContain(d.Lunas.NomorBon, aktif);

        vm.TanggalHarian = vm.TanggalHarian.AddDays(-1); // the totals follow the chosen day
        Assert.Equal((0, 0L), (vm.Harian.TotalTransaksi, vm.Harian.TotalPembayaran));
        Assert.DoesNotContain("Pembayaran - TUNAI", vm.GenerateHarianHtml());
    }
}
