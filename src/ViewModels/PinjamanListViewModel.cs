using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Daftar pinjaman non-gadai. Membuka, riwayat angsuran, cetak kartu dan pengambilan jaminan
/// berjalan per pinjaman; membuka dan riwayat lewat Action yang diisi view.
/// </summary>
public partial class PinjamanListViewModel : ObservableObject
{
    private readonly PinjamanDao _pinjamanDao;
    private readonly PinjamanPrintService _printService;
    private readonly PengambilanJaminanService _pengambilanJaminan;

    public Action<string>? NavigateTo { get; set; }
    public Action<PinjamanWithDetails>? ShowRiwayat { get; set; }

    public ObservableCollection<PinjamanWithDetails> PinjamanList { get; } = new();
    [ObservableProperty] private PinjamanWithDetails? _selectedPinjaman;

    public PinjamanListViewModel(
        PinjamanDao pinjamanDao,
        PinjamanPrintService printService,
        PengambilanJaminanService pengambilanJaminan)
    {
        _pinjamanDao = pinjamanDao;
        _printService = printService;
        _pengambilanJaminan = pengambilanJaminan;
    }

    [RelayCommand]
    private void Load()
    {
        PinjamanList.Clear();
        foreach (var p in _pinjamanDao.GetAllWithDetails())
            PinjamanList.Add(p);
    }

    [RelayCommand]
    private void Edit(PinjamanWithDetails? p)
    {
        if (p != null) NavigateTo?.Invoke(p.Id);
    }

    [RelayCommand]
    private void Riwayat(PinjamanWithDetails? p)
    {
        if (p != null) ShowRiwayat?.Invoke(p);
    }

    [RelayCommand]
    private void Cetak(PinjamanWithDetails? p)
    {
        if (p != null) _printService.Print(p.Id);
    }

    // The service itself refuses a loan that is not paid off or whose collateral is already out.
    [RelayCommand]
    private void AmbilJaminan(PinjamanWithDetails? p)
    {
        if (p != null) _pengambilanJaminan.Ambil(p.Id);
    }
}
