/*
 * Collects a pawn id, an auction price and a note, and Simpan passes them to the auction service,
 * then reports the outcome through HasilMessage and a success notification. IdGadai and GadaiInfo
 * are set from outside this class; Simpan only checks that an id is present. HasResult follows
 * HasilMessage, so any non-empty message shows the result area.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Form pengajuan lelang untuk gadai AKTIF, lewat AjukanLelangService.
/// </summary>
public partial class LelangFormViewModel : ObservableObject
{
    private readonly AjukanLelangService _ajukanLelang;
    private readonly NotificationService _notif;

    [ObservableProperty] private string _idGadai = string.Empty;
    [ObservableProperty] private string _gadaiInfo = string.Empty;
    [ObservableProperty] private long _hargaLelang;
    [ObservableProperty] private string _keterangan = string.Empty;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;

    public LelangFormViewModel(AjukanLelangService ajukanLelang, NotificationService notif)
    {
        _ajukanLelang = ajukanLelang;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    [RelayCommand]
    private void Simpan()
    {
        if (string.IsNullOrEmpty(IdGadai)) { HasilMessage = "⚠️ Pilih gadai terlebih dahulu"; return; }
        try
        {
            var lelang = _ajukanLelang.Execute(IdGadai, HargaLelang, Keterangan);
            // The amount shown is read from the returned record, not from the form's HargaLelang;
            // N0 groups thousands by the current culture.
            HasilMessage = $"✅ Lelang {GadaiInfo} dijadwalkan — Rp {lelang.HargaLelang:N0}";
            _notif.ShowSuccess("✅ Lelang berhasil dijadwalkan");
        }
        catch (InvalidOperationException ex)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }
}
