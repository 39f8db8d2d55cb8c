using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Buku transaksi gadai (TransaksiEntity) antara dua tanggal, dengan ringkasan per jenis. Batas hari
/// diambil dari DateTimeUtil, yang menghitung hari dalam UTC; karena itu "hari ini" juga tanggal UTC.
/// </summary>
public partial class TransaksiViewModel : ObservableObject
{
    private readonly LaporanTransaksiService _laporanTransaksi;
    private readonly DateTimeUtil _dt;

    [ObservableProperty] private DateTime _tglMulai = DateTimeOffset.UtcNow.Date;
    [ObservableProperty] private DateTime _tglAkhir = DateTimeOffset.UtcNow.Date;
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
    /// Tanggal kalender dari DatePicker sebagai Unix ms tengah malam UTC, seperti DateTimeUtil.
    /// </summary>
    private static long KeMs(DateTime tgl) =>
        new DateTimeOffset(tgl.Year, tgl.Month, tgl.Day, 0, 0, 0, TimeSpan.Zero).ToUnixTimeMilliseconds();
}
