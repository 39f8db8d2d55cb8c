/*
 * Shows pawns in DaftarGadai from one of three sources: all pawns, active pawns, or all pawns
 * filtered to LUNAS. The user can open the payment history of the selected pawn through
 * ShowRiwayat and extend it through PerpanjangGadaiService. Tampilkan remembers the chosen source,
 * so after an extension the list is rebuilt with the same filter.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Daftar gadai (Semua / Aktif / Lunas), riwayat bayar dan perpanjangan gadai terpilih.
/// </summary>
public partial class GadaiListViewModel : ObservableObject
{
    private readonly DaftarGadaiService _daftarGadai;
    private readonly PerpanjangGadaiService _perpanjangGadai;
    private readonly NotificationService _notif;
    // The last filter used, so the list reloads the same way after an extension.
    private Func<List<GadaiWithDetails>>? _sumber;

    public ObservableCollection<GadaiWithDetails> DaftarGadai { get; } = new();
    [ObservableProperty] private GadaiWithDetails? _selectedGadai;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;

    public Action<string>? NavigateTo { get; set; }
    public Action<GadaiWithDetails>? ShowRiwayat { get; set; }

    public GadaiListViewModel(DaftarGadaiService daftarGadai, PerpanjangGadaiService perpanjangGadai, NotificationService notif)
    {
        _daftarGadai = daftarGadai;
        _perpanjangGadai = perpanjangGadai;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    /// <summary>
    /// Load sets the source to the unfiltered list, so it also drops any filter chosen earlier.
    /// </summary>
    [RelayCommand] private void Load() => Tampilkan(_daftarGadai.GetAllWithDetails);

    [RelayCommand] private void FilterAktif() => Tampilkan(_daftarGadai.GetAktifWithDetails);

    /// <summary>
    /// The lambda is stored and run again on each reload, so the LUNAS filter is applied in memory
    /// to a fresh full list every time.
    /// </summary>
    [RelayCommand]
    private void FilterLunas() =>
        Tampilkan(() => _daftarGadai.GetAllWithDetails().Where(g => g.Status == GadaiStatus.LUNAS).ToList());

    private void Tampilkan(Func<List<GadaiWithDetails>> sumber)
    {
        // The source is kept as a delegate rather than as its result, so each later reload queries
        // the data again.
        _sumber = sumber;
        DaftarGadai.Clear();
        foreach (var g in sumber())
            DaftarGadai.Add(g);
    }

    [RelayCommand]
    private void Riwayat()
    {
        if (SelectedGadai == null) { HasilMessage = "⚠️ Pilih gadai terlebih dahulu"; return; }
        ShowRiwayat?.Invoke(SelectedGadai);
    }

    [RelayCommand]
    private void Perpanjang()
    {
        if (SelectedGadai == null) { HasilMessage = "⚠️ Pilih gadai terlebih dahulu"; return; }
        try
        {
            var g = _perpanjangGadai.Execute(SelectedGadai.Id);
            // TglJatuhTempo is Unix milliseconds and is shown as a local calendar date.
            var tgl = DateTimeOffset.FromUnixTimeMilliseconds(g.TglJatuhTempo).LocalDateTime;
            HasilMessage = $"✅ Gadai #{g.NomorBon} diperpanjang. Jatuh tempo baru: {tgl:dd/MM/yyyy}";
            _notif.ShowSuccess("✅ Gadai berhasil diperpanjang");
            // With no filter chosen yet, the list reloads with all pawns.
            Tampilkan(_sumber ?? _daftarGadai.GetAllWithDetails);
        }
        catch (InvalidOperationException ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }
}
