/*
 * Backs the new-pawn form. The customer and item are set from outside through SetNasabah and
 * SetBarang, and any change to the loan amount, term or interest percentage recomputes Bunga and
 * TotalKewajiban through HitungBungaService. Simpan checks that both are chosen, creates the pawn
 * through BuatGadaiService, keeps the returned Gadai and enables printing. CetakNota builds a
 * receipt from that stored pawn and prints it. Service errors arrive as ArgumentException or
 * InvalidOperationException and are shown in HasilMessage.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Form gadai baru: nasabah, barang, pinjaman dan biaya; bunga dan total dari HitungBungaService.
/// </summary>
public partial class GadaiFormViewModel : ObservableObject
{
    private readonly BuatGadaiService _buatGadai;
    private readonly HitungBungaService _hitungBunga;
    private readonly NotaPrinter _notaPrinter;
    private readonly NotificationService _notif;
    /// <summary>
    /// The pawn last created by Simpan; it stays null until the first successful save, and
    /// CetakNota does nothing while it is null.
    /// </summary>
    private Gadai? _gadaiBaru;

    [ObservableProperty] private string _idNasabah = string.Empty;
    [ObservableProperty] private string _nasabahNama = string.Empty;
    [ObservableProperty] private string _nasabahLabel = "Belum dipilih";
    [ObservableProperty] private string _idBarang = string.Empty;
    [ObservableProperty] private string _barangNama = string.Empty;
    [ObservableProperty] private string _barangLabel = "Belum dipilih";

    [ObservableProperty] private long _jumlahPinjaman;
    [ObservableProperty] private int _jangkaWaktuHari = 30;
    [ObservableProperty] private double _bungaPersen = 0.1;
    /// <summary>
    /// Changing these three fees does not recompute Bunga or TotalKewajiban; they are only passed
    /// to BuatGadaiService on save.
    /// </summary>
    [ObservableProperty] private long _biayaAdmin;
    [ObservableProperty] private long _biayaProvisi;
    [ObservableProperty] private double _dendaPerHari;

    // ── Hasil HitungBungaService.Hitung ──
    [ObservableProperty] private double _bunga;
    [ObservableProperty] private long _totalKewajiban;

    [ObservableProperty] private string _nomorBon = string.Empty;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;
    [ObservableProperty] private bool _canCetak;

    public GadaiFormViewModel(BuatGadaiService buatGadai, HitungBungaService hitungBunga,
        NotaPrinter notaPrinter, NotificationService notif)
    {
        _buatGadai = buatGadai;
        _hitungBunga = hitungBunga;
        _notaPrinter = notaPrinter;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);
    /// <summary>
    /// The toolkit calls these handlers only when the value actually changes, so setting the same
    /// amount again does not recalculate.
    /// </summary>
    partial void OnJumlahPinjamanChanged(long value) => HitungBunga();
    partial void OnJangkaWaktuHariChanged(int value) => HitungBunga();
    partial void OnBungaPersenChanged(double value) => HitungBunga();

    private void HitungBunga()
    {
        var hasil = _hitungBunga.Hitung(JumlahPinjaman, JangkaWaktuHari, BungaPersen);
        Bunga = hasil.Bunga;
        TotalKewajiban = hasil.TotalKewajiban;
    }

    public void SetNasabah(string id, string nama, string label)
    {
        IdNasabah = id;
        NasabahNama = nama;
        NasabahLabel = label;
    }

    public void SetBarang(string id, string nama, string label)
    {
        IdBarang = id;
        BarangNama = nama;
        BarangLabel = label;
    }

    [RelayCommand]
    private void Simpan()
    {
        // A missing selection only shows a warning and never reaches the service.
        if (string.IsNullOrEmpty(IdNasabah)) { HasilMessage = "⚠️ Pilih nasabah terlebih dahulu"; return; }
        if (string.IsNullOrEmpty(IdBarang)) { HasilMessage = "⚠️ Pilih barang terlebih dahulu"; return; }
        try
        {
            _gadaiBaru = _buatGadai.Execute(IdNasabah, IdBarang, JumlahPinjaman, JangkaWaktuHari,
                BungaPersen, BiayaAdmin, BiayaProvisi, DendaPerHari);
            NomorBon = _gadaiBaru.NomorBon;
            HasilMessage = $"✅ Gadai berhasil disimpan. Nomor bon: {NomorBon}";
            _notif.ShowSuccess("✅ Gadai baru berhasil disimpan");
            // Saving again creates another pawn and replaces _gadaiBaru, so the receipt always
            // shows the latest one.
            CanCetak = true;
        }
        catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void CetakNota()
    {
        if (_gadaiBaru is not { } g) return;
        // Amounts and dates come from the saved pawn, but the customer and item names come from
        // the form fields, so a later SetNasabah or SetBarang changes the printed names.
        var nota = NotaHelper.CreateNotaGadai(g.NomorBon, NasabahNama, BarangNama, g.JumlahPinjaman,
            g.Bunga, g.BiayaAdmin, g.BiayaProvisi, g.TglGadai, g.TglJatuhTempo);
        _notaPrinter.Print(nota);
    }
}
