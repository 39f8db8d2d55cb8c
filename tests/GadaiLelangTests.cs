/*
 * Covers the pawn lifecycle through its view models and services: creating, listing and filtering,
 * extending, paying in parts until paid off, and auctioning. Small helpers insert a customer, an
 * item with a given market price, and a 1,000,000, 30-day pawn on a 2,000,000 item, each with
 * fresh Guid ids, so one test can create several. Each test uses its own TestApp provider and
 * asserts both the message shown and the stored rows.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanlanex.Tests;

public class GadaiLelangTests
{
    /// <summary>
    /// A fresh Guid as Nik gives every call a different customer number.
    /// </summary>
    private static string BuatNasabah(IServiceProvider sp) =>
        sp.GetRequiredService<TambahNasabahService>()
            .Execute(new Nasabah { Nama = "Budi", Nik = Guid.NewGuid().ToString("N"), NoTelepon = "0812" }).Id;

    private static string BuatBarang(IServiceProvider sp, long hargaPasar)
    {
        // HargaTaksir is 80% of the market price: 2,000,000 becomes 1,600,000.
        var b = new Barang
        {
            Id = Guid.NewGuid().ToString("N"), Nama = "Cincin Emas", Kategori = KategoriBarang.PERHIASAN,
            NilaiTaksir = new NilaiTaksir { HargaPasar = hargaPasar, HargaTaksir = hargaPasar * 8 / 10 }
        };
        sp.GetRequiredService<BarangDao>().Insert(b);
        return b.Id;
    }

    private static Gadai BuatGadai(IServiceProvider sp) =>
        sp.GetRequiredService<BuatGadaiService>().Execute(BuatNasabah(sp), BuatBarang(sp, 2_000_000), 1_000_000, 30);

    [Fact]
    public void GadaiBaru_TersimpanDenganBungaDanNomorBon_DanDitolakTanpaNasabahAtauLebih80PersenAtauBarangSudahDigadai()
    {
        using var sp = TestApp.Create();
        var idNasabah = BuatNasabah(sp);
        var idBarang = BuatBarang(sp, 1_000_000);
        var dao = sp.GetRequiredService<GadaiDao>();
        var vm = sp.GetRequiredService<GadaiFormViewModel>();

        // 800,001 is one over the cap for a 1,000,000 item, but the missing customer is reported
        // first.
        vm.JumlahPinjaman = 800_001;
        vm.SimpanCommand.Execute(null);
        Assert.Equal("⚠️ Pilih nasabah terlebih dahulu", vm.HasilMessage);
        vm.SetNasabah(idNasabah, "Budi", "Budi — 1");
        vm.SetBarang(idBarang, "Cincin Emas", "Cincin Emas — Rp 800.000");
        vm.SimpanCommand.Execute(null);
        // The cap is 80% of HargaPasar, 1,000,000 × 80% = 800,000, and nothing is saved.
        Assert.Equal("❌ Error: Pinjaman maksimal 800000 (80% dari harga pasar)", vm.HasilMessage);
        Assert.Empty(dao.GetAll());

        vm.JumlahPinjaman = 500_000; // 30 hari x 0.1% per hari
        // 500,000 × 0.1% × 30 = 15,000, added to the principal for 515,000 owed.
        Assert.Equal(15_000, vm.Bunga);
        Assert.Equal(515_000, vm.TotalKewajiban);
        vm.SimpanCommand.Execute(null);
        var g = Assert.Single(dao.GetAll());
        Assert.Equal(g.NomorBon, vm.NomorBon);
        Assert.Contains(g.NomorBon, vm.HasilMessage);
        // After a save the form shows the bon number and allows printing.
        Assert.True(vm.CanCetak);
        Assert.Equal((GadaiStatus.AKTIF, 500_000L, 30), (g.Status, g.JumlahPinjaman, g.JangkaWaktuHari));
        // The customer name is HTML-escaped in the receipt, so markup in a name appears as text.
        var nota = sp.GetRequiredService<NotaService>().GenerateHtml(NotaHelper.CreateNotaGadai(
            g.NomorBon, "Budi <b>& Sari</b>", "Cincin Emas", g.JumlahPinjaman, g.Bunga, 0, 0, g.TglGadai, g.TglJatuhTempo));
        Assert.Contains("Budi &lt;b&gt;&amp; Sari&lt;/b&gt;", nota);

        // A second form on the same item is refused while the first pawn is AKTIF, and no second
        // row appears.
        var vm2 = sp.GetRequiredService<GadaiFormViewModel>();
        vm2.SetNasabah(idNasabah, "Budi", "Budi — 1");
        vm2.SetBarang(idBarang, "Cincin Emas", "Cincin Emas");
        vm2.JumlahPinjaman = 100_000;
        vm2.SimpanCommand.Execute(null);
        Assert.Equal("❌ Error: Barang sedang dalam gadai AKTIF", vm2.HasilMessage);
        Assert.Single(dao.GetAll());
    }

    [Fact]
    public void DaftarGadai_SemuaAktifDanLunas()
    {
        using var sp = TestApp.Create();
        var aktif = BuatGadai(sp);
        var lunas = BuatGadai(sp);
        // Paying the full 1,000,000 principal through ProsesPembayaranService makes this pawn
        // lunas.
        sp.GetRequiredService<ProsesPembayaranService>().Execute(lunas.Id, 1_000_000, "TUNAI");
        var vm = sp.GetRequiredService<GadaiListViewModel>();

        // Load shows both pawns; each filter then narrows the list to one.
        vm.LoadCommand.Execute(null);
        Assert.Equal(2, vm.DaftarGadai.Count);
        vm.FilterAktifCommand.Execute(null);
        Assert.Equal(aktif.Id, Assert.Single(vm.DaftarGadai).Id);
        vm.FilterLunasCommand.Execute(null);
        Assert.Equal(lunas.Id, Assert.Single(vm.DaftarGadai).Id);
    }

    [Fact]
    public void Perpanjang_MenyimpanJatuhTempoDanJangkaWaktuBaru_SekaliSaja()
    {
        using var sp = TestApp.Create();
        var g = BuatGadai(sp);
        var vm = sp.GetRequiredService<GadaiListViewModel>();
        // FilterAktif fills the list itself, so the pawn can be selected without LoadCommand.
        vm.FilterAktifCommand.Execute(null);
        vm.SelectedGadai = vm.DaftarGadai.Single();

        // Extending adds 60 days to the due date and to JangkaWaktuHari (30 to 90), sets
        // DIPERPANJANG, and refreshes the list with the new date.
        vm.PerpanjangCommand.Execute(null);
        var simpan = sp.GetRequiredService<GadaiDao>().GetById(g.Id)!;
        Assert.Equal(GadaiStatus.DIPERPANJANG, simpan.Status);
        Assert.Equal(g.TglJatuhTempo + 60 * 86_400_000L, simpan.TglJatuhTempo);
        Assert.Equal(90, simpan.JangkaWaktuHari);
        Assert.Equal(simpan.TglJatuhTempo, vm.DaftarGadai.Single().TglJatuhTempo);
        Assert.StartsWith("✅", vm.HasilMessage);

        vm.SelectedGadai = vm.DaftarGadai.Single();
        // The pawn is no longer AKTIF, so a second extension is refused and the stored date stays.
        vm.PerpanjangCommand.Execute(null);
        Assert.Equal("❌ Error: Hanya gadai AKTIF yang bisa diperpanjang", vm.HasilMessage);
        Assert.Equal(simpan.TglJatuhTempo, sp.GetRequiredService<GadaiDao>().GetById(g.Id)!.TglJatuhTempo);
    }

    [Fact]
    public void Pembayaran_SebagianLaluLunas_MenyimpanStatusSisaRiwayatDanTglPelunasan()
    {
        using var sp = TestApp.Create();
        var g = BuatGadai(sp);
        var dao = sp.GetRequiredService<GadaiDao>();
        var vm = sp.GetRequiredService<PembayaranViewModel>();

        // The detail shows interest of 1,000,000 × 0.1% × 30 = 30,000 and no fine, while the bill
        // stays at the 1,000,000 principal.
        vm.LoadDetail(g.Id);
        Assert.Equal((g.NomorBon, "Budi", "Cincin Emas"), (vm.NomorBon, vm.NasabahNama, vm.BarangNama));
        Assert.Equal((30_000d, 0L, 1_000_000L), (vm.Bunga, vm.Denda, vm.SisaTagihan));

        // A zero payment is refused before anything is recorded.
        vm.JumlahBayar = 0;
        vm.BayarCommand.Execute(null);
        Assert.Equal("❌ Error: Jumlah bayar harus > 0", vm.HasilMessage);
        Assert.False(vm.HasRiwayat);

        // 400,000 by transfer is partial: 600,000 is left, the status stays AKTIF, and printing
        // stays off until the pawn is paid off.
        vm.JumlahBayar = 400_000;
        vm.MetodeBayar = "TRANSFER";
        vm.BayarCommand.Execute(null);
        Assert.Contains("sebagian", vm.HasilMessage);
        Assert.Contains("Sisa: Rp 600", vm.HasilMessage);
        Assert.Equal((400_000L, 600_000L, "AKTIF"), (vm.SudahDibayar, vm.SisaTagihan, vm.StatusGadai));
        var baris = Assert.Single(vm.RiwayatPembayaran);
        Assert.Equal((400_000L, "SEBAGIAN", "TRANSFER"), (baris.JumlahBayar, baris.Status, baris.Metode));
        Assert.False(vm.CanCetak);
        // The customer's history row carries the same paid and remaining figures.
        var riwayat = Assert.Single(dao.GetRiwayatNasabah(g.IdNasabah));
        Assert.Equal((400_000L, 600_000L, false), (riwayat.TotalDibayar, riwayat.SisaPinjaman, riwayat.SudahLunas));

        vm.BayarCommand.Execute(null); // JumlahBayar kembali ke sisa: 600.000
        Assert.Contains("LUNAS", vm.HasilMessage);
        Assert.Equal((1_000_000L, 0L, "LUNAS"), (vm.SudahDibayar, vm.SisaTagihan, vm.StatusGadai));
        Assert.Equal(new[] { "LUNAS", "SEBAGIAN" }, vm.RiwayatPembayaran.Select(r => r.Status).OrderBy(s => s));
        Assert.True(vm.CanCetak);
        // Once paid off, the stored pawn is LUNAS with a payoff date, and the monthly report for
        // the current UTC month counts it.
        var simpan = dao.GetById(g.Id)!;
        Assert.Equal(GadaiStatus.LUNAS, simpan.Status);
        Assert.NotNull(simpan.TglPelunasan);
        riwayat = Assert.Single(dao.GetRiwayatNasabah(g.IdNasabah));
        Assert.Equal((1_000_000L, 0L, true), (riwayat.TotalDibayar, riwayat.SisaPinjaman, riwayat.SudahLunas));
        var now = DateTime.UtcNow;
        Assert.Equal(1, sp.GetRequiredService<LaporanBulananService>().Execute(now.Year, now.Month).TotalLunas);

        // Any further payment is refused, and reloading the detail shows the paid-off warning with
        // both history rows.
        vm.JumlahBayar = 1_000;
        vm.BayarCommand.Execute(null);
        Assert.Equal("❌ Error: Gadai sudah lunas — tidak bisa dibayar lagi", vm.HasilMessage);
        vm.LoadDetail(g.Id);
        Assert.Equal("⚠️ Gadai ini sudah lunas.", vm.HasilMessage);
        Assert.Equal(2, vm.RiwayatPembayaran.Count);

        // BayarGadaiService adds the interest over the term (30 days x 0.1% = 30.000).
        var bayar = sp.GetRequiredService<BayarGadaiService>();
        // With interest added, 1,000,000 leaves the pawn open and a further 30,000 closes it,
        // 1,030,000 in all.
        var h = BuatGadai(sp);
        Assert.False(bayar.Execute(h.Id, 1_000_000, "TUNAI").IsLunas);
        Assert.True(bayar.Execute(h.Id, 30_000, "TUNAI").IsLunas);
    }

    [Fact]
    public void Lelang_DiajukanUntukGadaiAktif_LaluDilaksanakanDenganHargaAkhir()
    {
        using var sp = TestApp.Create();
        var g = BuatGadai(sp);
        var form = sp.GetRequiredService<LelangFormViewModel>();
        // The form is given the pawn Id and its display text directly.
        form.IdGadai = g.Id;
        form.GadaiInfo = $"#{g.NomorBon} — Budi";
        form.HargaLelang = 900_000;
        form.Keterangan = "Jatuh tempo lewat";
        // Submitting moves the pawn to DILELANG, so a second submit is refused as not AKTIF.
        form.SimpanCommand.Execute(null);
        Assert.StartsWith("✅", form.HasilMessage);
        Assert.Equal(GadaiStatus.DILELANG, sp.GetRequiredService<GadaiDao>().GetById(g.Id)!.Status);
        form.SimpanCommand.Execute(null);
        Assert.Equal("❌ Error: Hanya gadai AKTIF yang bisa dilelang", form.HasilMessage);

        var vm = sp.GetRequiredService<LelangListViewModel>();
        vm.LoadCommand.Execute(null);
        vm.SelectedLelang = Assert.Single(vm.DaftarLelang);
        // Selecting the auction fills HargaAkhir with its 900,000 price.
        Assert.Equal((LelangStatus.DIJADWALKAN, 900_000L), (vm.SelectedLelang.Status, vm.HargaAkhir));
        vm.HargaAkhir = 950_000;
        // Holding it at 950,000 stores TERLAKSANA, that price and a 19,000 admin fee (2% of
        // 950,000). It also refreshes the selected row and writes one LELANG transaction of
        // 950,000 for the pawn.
        vm.LaksanakanCommand.Execute(null);
        Assert.StartsWith("✅", vm.HasilMessage);
        var lelang = sp.GetRequiredService<LelangDao>().GetByGadai(g.Id).Single();
        Assert.Equal((LelangStatus.TERLAKSANA, 950_000L, 19_000L), (lelang.Status, lelang.HargaLelang, lelang.BiayaAdmin));
        Assert.Equal(LelangStatus.TERLAKSANA, vm.SelectedLelang!.Status);
        Assert.Equal(lelang.Id, vm.SelectedLelang.NoLelang);
        var jual = Assert.Single(sp.GetRequiredService<TransaksiDao>().GetAll(), t => t.Jenis == TransaksiJenis.LELANG);
        Assert.Equal((g.Id, 950_000L), (jual.IdGadai, jual.Jumlah));

        // A held auction is no longer DIJADWALKAN, so it cannot be held again.
        vm.LaksanakanCommand.Execute(null);
        Assert.Contains("bukan DIJADWALKAN", vm.HasilMessage);
    }
}
