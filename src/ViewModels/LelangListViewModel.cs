/*
 * Lists auctions with their details and carries out a scheduled one at a final price the user may
 * change. Load refills DaftarLelang from the DAO. Laksanakan checks the selection, runs the
 * auction service, then reloads and reselects the same auction by id so the view shows its new
 * state. CetakNota prints a receipt, but only for a carried-out auction. Selecting an auction
 * resets HargaAkhir to that auction's scheduled price.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Daftar lelang; lelang DIJADWALKAN dilaksanakan dengan harga akhir lewat ProsesLelangService.
/// </summary>
public partial class LelangListViewModel : ObservableObject
{
    private readonly LelangDao _lelangDao;
    private readonly ProsesLelangService _prosesLelang;
    private readonly NotaPrinter _notaPrinter;
    private readonly NotificationService _notif;

    public ObservableCollection<LelangWithDetails> DaftarLelang { get; } = new();
    [ObservableProperty] private LelangWithDetails? _selectedLelang;
    [ObservableProperty] private long _hargaAkhir;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;

    public LelangListViewModel(LelangDao lelangDao, ProsesLelangService prosesLelang,
        NotaPrinter notaPrinter, NotificationService notif)
    {
        _lelangDao = lelangDao;
        _prosesLelang = prosesLelang;
        _notaPrinter = notaPrinter;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    // The final price starts at the price the auction was scheduled with.
    partial void OnSelectedLelangChanged(LelangWithDetails? value) => HargaAkhir = value?.HargaLelang ?? 0;

    [RelayCommand]
    private void Load()
    {
        DaftarLelang.Clear();
        foreach (var l in _lelangDao.GetAllWithDetails())
            DaftarLelang.Add(l);
    }

    [RelayCommand]
    private void Laksanakan()
    {
        if (SelectedLelang == null) { HasilMessage = "⚠️ Pilih lelang terlebih dahulu"; return; }
        // Checked here so that an auction in any other status gets a message naming its status and
        // never reaches the service.
        if (SelectedLelang.Status != LelangStatus.DIJADWALKAN)
        {
            HasilMessage = $"⚠️ Lelang #{SelectedLelang.NomorBon} berstatus {SelectedLelang.StatusDisplay}, bukan DIJADWALKAN";
            return;
        }
        try
        {
            var lelang = _prosesLelang.Execute(SelectedLelang.Id, HargaAkhir);
            // Load replaces every item with new objects, so the old selection is no longer in the
            // list; it is found again by the returned record's id. Through
            // OnSelectedLelangChanged, this also resets HargaAkhir to the reloaded row's
            // HargaLelang.
            Load();
            SelectedLelang = DaftarLelang.FirstOrDefault(l => l.Id == lelang.Id);
            // The number comes from the reselected row, and the ?. leaves it empty if that row is
            // not in the reloaded list; the amount comes from the returned record.
            HasilMessage = $"✅ Lelang #{SelectedLelang?.NomorBon} terlaksana — Rp {lelang.HargaLelang:N0}";
            _notif.ShowSuccess("✅ Lelang berhasil dilaksanakan");
        }
        catch (InvalidOperationException ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void CetakNota()
    {
        // The pattern rejects a null selection and any status other than TERLAKSANA in one test,
        // and binds l for the receipt fields; in those cases the command does nothing and shows no
        // message.
        if (SelectedLelang is not { Status: LelangStatus.TERLAKSANA } l) return;
        var nota = NotaHelper.CreateNotaLelang(l.NomorBon, l.NasabahNama, l.BarangNama, l.HargaLelang, l.TglLelang);
        _notaPrinter.Print(nota);
    }
}
