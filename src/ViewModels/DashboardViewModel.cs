using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Angka dashboard, transaksi terbaru dan peringatan jatuh tempo. Konstruktor tidak memuat apa-apa
/// (MainWindow juga membuat view model ini); DashboardView menjalankan LoadCommand setiap Loaded.
/// </summary>
public partial class DashboardViewModel : ObservableObject
{
    private readonly LoadDashboardService _loadDashboard;
    private readonly LoadNotifikasiService _loadNotifikasi;

    [ObservableProperty] private DashboardData _statistik = new();
    [ObservableProperty] private List<NotifikasiItem> _notifikasi = new();

    /// <summary>
    /// Diisi DashboardView: memetakan tag ("nasabah", "gadai", "pinjaman") ke halaman.
    /// </summary>
    public Action<string>? NavigateTo { get; set; }

    public DashboardViewModel(LoadDashboardService loadDashboard, LoadNotifikasiService loadNotifikasi)
    {
        _loadDashboard = loadDashboard;
        _loadNotifikasi = loadNotifikasi;
    }

    [RelayCommand]
    private void Load()
    {
        Statistik = _loadDashboard.Execute();
        Notifikasi = _loadNotifikasi.Execute();
    }

    [RelayCommand] private void GoToNasabah() => NavigateTo?.Invoke("nasabah");
    [RelayCommand] private void GoToGadai() => NavigateTo?.Invoke("gadai");
    [RelayCommand] private void GoToPinjaman() => NavigateTo?.Invoke("pinjaman");
}
