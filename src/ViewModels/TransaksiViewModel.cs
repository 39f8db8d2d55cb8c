using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Buku transaksi gadai (TransaksiEntity) antara dua tanggal, dengan ringkasan per jenis. Batas hari
/// diambil dari DateTimeUtil (hari lokal); halaman dibuka pada hari ini.
/// </summary>
public partial class TransaksiViewModel : ObservableObject
{
    private readonly LaporanTransaksiService _laporanTransaksi;
    private readonly DateTimeUtil _dt;

    [ObservableProperty] private DateTime _tglMulai = DateTime.Today;
    [ObservableProperty] private DateTime _tglAkhir = DateTime.Today;
    [ObservableProperty] private List<Transaksi> _daftarTransaksi = new();
    [ObservableProperty] private List<RingkasanTransaksi> _ringkasan = new();

    public TransaksiViewModel(LaporanTransaksiService laporanTransaksi, DateTimeUtil dt)
    {
        _laporanTransaksi = laporanTransaksi;
        _dt = dt;
    }

    [RelayCommand]
    private void Load()
    {
        long start = _dt.StartOfDay(KeMs(TglMulai));
        long end = _dt.EndOfDay(KeMs(TglAkhir));
        DaftarTransaksi = _laporanTransaksi.GetByDateRange(start, end);
        Ringkasan = _laporanTransaksi.GetRingkasan(start, end);
    }

    /// <summary>
    /// Tanggal kalender dari DatePicker sebagai Unix ms tengah malam waktu lokal, seperti DateTimeUtil.
    /// </summary>
    private static long KeMs(DateTime tgl) =>
        new DateTimeOffset(tgl.Date).ToUnixTimeMilliseconds();
}
