/*
 * Drives the customer and item screens end to end through their form and list view models, then
 * checks the results by reading the DAOs directly. The helpers save a record through the form's
 * SimpanCommand and fetch it back, so each test starts from rows stored the same way the screens
 * store them. A pawn made with BuatGadaiService links a customer to an item, and that link is what
 * makes the later delete attempts fail with a count of the pawns.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Lanlanex.Tests;

public class NasabahBarangTests
{
    /// <summary>
    /// Saves a customer through a fresh form with a fixed phone and city, then finds it by NIK.
    /// Single throws unless exactly one stored customer has that NIK, so each call within a test
    /// needs a distinct NIK.
    /// </summary>
    private static Nasabah SimpanNasabah(ServiceProvider sp, string nama, string nik)
    {
        var form = sp.GetRequiredService<NasabahFormViewModel>();
        form.Nama = nama;
        form.Nik = nik;
        form.NoTelepon = "0812";
        form.Kota = "Bandung";
        form.SimpanCommand.Execute(null);
        return sp.GetRequiredService<NasabahDao>().GetAll().Single(n => n.Nik == nik);
    }

    /// <summary>
    /// Follows the same pattern for items but looks the item up by name, so item names must be
    /// unique within a test.
    /// </summary>
    private static Barang SimpanBarang(ServiceProvider sp, string nama, long hargaPasar, long hargaTaksir)
    {
        var form = sp.GetRequiredService<BarangFormViewModel>();
        form.Nama = nama;
        form.HargaPasar = hargaPasar;
        form.HargaTaksir = hargaTaksir;
        form.Kondisi = "Baik";
        form.SimpanCommand.Execute(null);
        return sp.GetRequiredService<BarangDao>().GetAll().Single(b => b.Nama == nama);
    }

    [Fact]
    public void Nasabah_TambahEditCariHapus_DanTolakHapusYangMasihGadai()
    {
        using var sp = TestApp.Create();
        var saved = false;
        var form = sp.GetRequiredService<NasabahFormViewModel>();
        // The flag becomes true only through the OnSaved callback. Phone and city are left unset
        // here, and the save still succeeds, so neither field is required.
        form.OnSaved = () => saved = true;
        form.Nama = "Budi";
        form.Nik = "3201";
        form.SimpanCommand.Execute(null);
        Assert.True(saved);
        // Single works here because Budi is the only customer stored so far.
        var budi = sp.GetRequiredService<NasabahDao>().GetAll().Single();
        var sari = SimpanNasabah(sp, "Sari", "3202");

        // Edit through a loaded form, then a NIK already in use and a missing name.
        var edit = sp.GetRequiredService<NasabahFormViewModel>();
        edit.LoadForEdit(budi);
        edit.Kota = "Garut";
        edit.SimpanCommand.Execute(null);
        Assert.Equal("Garut", sp.GetRequiredService<NasabahDao>().GetById(budi.Id)!.Alamat.Kota);
        // This form still holds Budi after the previous save, so giving it Sari's NIK is refused
        // as a duplicate instead of being stored.
        edit.Nik = "3202";
        edit.SimpanCommand.Execute(null);
        Assert.Equal("❌ Error: NIK 3202 sudah terdaftar", edit.HasilMessage);
        // View models are transient, so this is a new, empty form. With only a NIK set, the name
        // check fails.
        var baru = sp.GetRequiredService<NasabahFormViewModel>();
        baru.Nik = "3203";
        baru.SimpanCommand.Execute(null);
        Assert.Equal("❌ Error: Nama harus diisi", baru.HasilMessage);

        var list = sp.GetRequiredService<NasabahListViewModel>();
        string? navId = null;
        // NavigateTo is the list's hook for opening an edit screen. Capturing it lets the test
        // read which Id the Edit command passes on.
        list.NavigateTo = id => navId = id;
        list.LoadCommand.Execute(null);
        Assert.Equal(2, list.DaftarNasabah.Count);
        // Setting KataKunci refilters without running Load again. The lowercase "sar" must match
        // "Sari", so the match ignores case.
        list.KataKunci = "sar";
        Assert.Equal("Sari", Assert.Single(list.DaftarNasabah).Nama);
        list.EditCommand.Execute(list.DaftarNasabah[0]);
        Assert.Equal(sari.Id, navId);

        // A customer with a pawn is refused; one without is deleted.
        var barang = SimpanBarang(sp, "Laptop", 5_000_000, 4_000_000);
        sp.GetRequiredService<BuatGadaiService>().Execute(budi.Id, barang.Id, 1_000_000, 30);
        // Clearing the keyword brings both customers back, so each one can be picked by Id.
        list.KataKunci = "";
        list.HapusCommand.Execute(list.DaftarNasabah.Single(n => n.Id == budi.Id));
        // Budi is refused because the pawn made above still references him. The message counts his
        // pawns, 1 here.
        Assert.StartsWith("❌ Error: Nasabah ini masih memiliki 1 data gadai", list.HasilMessage);
        list.HapusCommand.Execute(list.DaftarNasabah.Single(n => n.Id == sari.Id));
        Assert.Equal(budi.Id, Assert.Single(list.DaftarNasabah).Id);
        Assert.Null(sp.GetRequiredService<NasabahDao>().GetById(sari.Id));
    }

    [Fact]
    public void Barang_UbahHarga_TercatatDiRiwayatTaksir()
    {
        using var sp = TestApp.Create();
        var barang = SimpanBarang(sp, "Cincin", 2_000_000, 1_500_000);

        var form = sp.GetRequiredService<BarangFormViewModel>();
        form.LoadForEdit(barang);
        // Changing only the condition leaves both prices as they were, so no valuation history row
        // is written.
        form.Kondisi = "Lecet";
        form.SimpanCommand.Execute(null);
        Assert.Empty(sp.GetRequiredService<TaksirHistoryDao>().GetByBarang(barang.Id));

        // Changing both prices writes exactly one history row with old and new values: market
        // price 2,000,000 to 2,500,000 and appraised price 1,500,000 to 1,800,000. The stored
        // condition stays "Lecet" from the previous save.
        form.HargaPasar = 2_500_000;
        form.HargaTaksir = 1_800_000;
        form.SimpanCommand.Execute(null);
        var h = Assert.Single(sp.GetRequiredService<TaksirHistoryDao>().GetByBarang(barang.Id));
        Assert.Equal((2_000_000L, 2_500_000L, 1_500_000L, 1_800_000L),
            (h.HargaPasarLama, h.HargaPasarBaru, h.HargaTaksirLama, h.HargaTaksirBaru));
        var stored = sp.GetRequiredService<BarangDao>().GetById(barang.Id)!;
        Assert.Equal((2_500_000L, 1_800_000L, "Lecet"),
            (stored.NilaiTaksir.HargaPasar, stored.NilaiTaksir.HargaTaksir, stored.NilaiTaksir.Kondisi));

        form.Nama = "";
        form.SimpanCommand.Execute(null);
        Assert.Equal("❌ Error: Nama barang harus diisi", form.HasilMessage);
    }

    [Fact]
    public void BarangList_FilterTersediaDigadai_DanTolakHapusBarangDigadai()
    {
        using var sp = TestApp.Create();
        var nasabah = SimpanNasabah(sp, "Budi", "3201");
        var digadai = SimpanBarang(sp, "Motor", 10_000_000, 8_000_000);
        var bebas = SimpanBarang(sp, "TV", 3_000_000, 2_000_000);
        // Only Motor is pawned, so TV is the one item available.
        sp.GetRequiredService<BuatGadaiService>().Execute(nasabah.Id, digadai.Id, 5_000_000, 30);

        var list = sp.GetRequiredService<BarangListViewModel>();
        list.LoadCommand.Execute(null);
        Assert.Equal(2, list.DaftarBarang.Count);
        list.FilterTersedia = true;
        Assert.Equal(bebas.Id, Assert.Single(list.DaftarBarang).Id);
        // FilterTersedia is cleared before FilterDigadai is set, so each check runs with a single
        // filter on.
        list.FilterTersedia = false;
        list.FilterDigadai = true;
        Assert.Equal(digadai.Id, Assert.Single(list.DaftarBarang).Id);

        // With the pawned filter on, index 0 is Motor, which is still tied to the pawn above.
        list.HapusCommand.Execute(list.DaftarBarang[0]);
        Assert.StartsWith("❌ Error: Barang ini masih digunakan di 1 data gadai", list.HasilMessage);
        // The pawned item's history carries the customer's name.
        Assert.Equal("Budi", Assert.Single(sp.GetRequiredService<GadaiDao>().GetByBarang(digadai.Id)).NasabahNama);
    }
}
