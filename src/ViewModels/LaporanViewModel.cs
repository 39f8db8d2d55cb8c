/*
 * Backs the reports page. Changing the chosen day, month or year reloads the on-screen daily and
 * monthly totals. Each Lihat command builds one report's HTML from the data services and DAOs and
 * hands it, with a title, to ShowHtml. The Generate methods are public and only return HTML. Day
 * and month ranges start from KeMs, which turns the chosen calendar date into local-midnight Unix
 * milliseconds, and are widened with DateTimeUtil's StartOfDay and EndOfDay.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Laporan: total harian dan bulanan di layar, dan HTML tiap laporan dari LaporanHtmlService yang
/// ditampilkan view lewat ShowHtml(html, judul). GenerateTagihanPinjamanHtml, GenerateLabaRugiHtml,
/// GenerateArusKasHtml dan GenerateRekapBungaDendaHtml tidak dipakai: belum ada yang menghasilkan
/// datanya. Hari dihitung sebagai hari lokal, seperti DateTimeUtil; total bulanan dihitung LaporanBulananService dalam bulan UTC.
/// </summary>
public partial class LaporanViewModel : ObservableObject
{
    private readonly LaporanHtmlService _html;
    private readonly LaporanTransaksiService _laporanTransaksi;
    private readonly LaporanHarianService _laporanHarian;
    private readonly LaporanBulananService _laporanBulanan;
    private readonly DaftarBarangGadaianService _daftarBarangGadaian;
    private readonly DaftarGadaiService _daftarGadai;
    private readonly DaftarNasabahReportService _daftarNasabah;
    private readonly GadaiDao _gadaiDao;
    private readonly PinjamanDao _pinjamanDao;
    private readonly LelangDao _lelangDao;
    private readonly DateTimeUtil _dt;

    /// <summary>
    /// Field initializers do not call the change handlers, so nothing is loaded until LoadCommand
    /// runs or one of these three changes.
    /// </summary>
    [ObservableProperty] private DateTime _tanggalHarian = DateTime.Today;
    [ObservableProperty] private int _bulan = DateTime.Today.Month;
    [ObservableProperty] private int _tahun = DateTime.Today.Year;
    [ObservableProperty] private LaporanHarianResult _harian = new();
    [ObservableProperty] private LaporanBulananResult _bulanan = new();

    public List<int> BulanList { get; } = Enumerable.Range(1, 12).ToList();
    /// <summary>
    /// Ten years ending with the current year at the time the view model is created; no later year
    /// can be picked.
    /// </summary>
    public List<int> TahunList { get; } = Enumerable.Range(DateTime.Today.Year - 9, 10).ToList();

    /// <summary>
    /// Diisi LaporanView: membuka HtmlViewerWindow dengan (html, judul).
    /// </summary>
    public Action<string, string>? ShowHtml { get; set; }

    public LaporanViewModel(
        LaporanHtmlService html,
        LaporanTransaksiService laporanTransaksi,
        LaporanHarianService laporanHarian,
        LaporanBulananService laporanBulanan,
        DaftarBarangGadaianService daftarBarangGadaian,
        DaftarGadaiService daftarGadai,
        DaftarNasabahReportService daftarNasabah,
        GadaiDao gadaiDao,
        PinjamanDao pinjamanDao,
        LelangDao lelangDao,
        DateTimeUtil dt)
    {
        _html = html;
        _laporanTransaksi = laporanTransaksi;
        _laporanHarian = laporanHarian;
        _laporanBulanan = laporanBulanan;
        _daftarBarangGadaian = daftarBarangGadaian;
        _daftarGadai = daftarGadai;
        _daftarNasabah = daftarNasabah;
        _gadaiDao = gadaiDao;
        _pinjamanDao = pinjamanDao;
        _lelangDao = lelangDao;
        _dt = dt;
    }

    // Total di layar mengikuti tanggal, bulan dan tahun yang dipilih.
    partial void OnTanggalHarianChanged(DateTime value) => Load();
    /// <summary>
    /// Changing both month and year reloads twice, once for each property.
    /// </summary>
    partial void OnBulanChanged(int value) => Load();
    partial void OnTahunChanged(int value) => Load();

    [RelayCommand]
    private void Load()
    {
        // The daily total gets local midnight of the chosen date; the monthly total gets the year
        // and month as plain numbers.
        Harian = _laporanHarian.Execute(KeMs(TanggalHarian));
        Bulanan = _laporanBulanan.Execute(Tahun, Bulan);
    }

    public string GenerateHarianHtml()
    {
        // Both ends come from the same local midnight, so the range is the whole chosen day as
        // DateTimeUtil bounds it, and the transaction list and its summary use the same range.
        long start = _dt.StartOfDay(KeMs(TanggalHarian));
        long end = _dt.EndOfDay(KeMs(TanggalHarian));
        return _html.GenerateTransaksiHarianHtml(
            _laporanTransaksi.GetByDateRange(start, end), _laporanTransaksi.GetRingkasan(start, end), TanggalHarian);
    }

    public string GenerateBulananHtml()
    {
        // The range runs from the start of day 1 to the end of the month's last day. DaysInMonth
        // gives that last day, for example 30 for a 30-day month, so the range follows each
        // month's length.
        long start = _dt.StartOfDay(KeMs(new DateTime(Tahun, Bulan, 1)));
        long end = _dt.EndOfDay(KeMs(new DateTime(Tahun, Bulan, DateTime.DaysInMonth(Tahun, Bulan))));
        return _html.GenerateBulananHtml(
            _laporanTransaksi.GetByDateRange(start, end), _laporanTransaksi.GetRingkasan(start, end), Bulan, Tahun);
    }

    public string GenerateBarangGadaianHtml() => _html.GenerateBarangGadaianHtml(_daftarBarangGadaian.Execute());

    public string GenerateGadaiAktifHtml() => _html.GenerateGadaiAktifHtml(_daftarGadai.GetAktifWithDetails());

    /// <summary>
    /// Gadai AKTIF yang sudah lewat jatuh tempo atau jatuh tempo dalam 7 hari ke depan (seperti
    /// peringatan "jatuh tempo minggu ini" di dashboard).
    /// </summary>
    public string GenerateJatuhTempoHtml() => _html.GenerateJatuhTempoHtml(_daftarGadai.GetJatuhTempoDetails(_dt.DaysFromNow(7)));

    /// <summary>
    /// The extension list comes straight from GadaiDao with no date range, so it ignores the chosen
    /// day, month and year.
    /// </summary>
    public string GeneratePerpanjanganHtml() => _html.GeneratePerpanjanganHtml(_gadaiDao.GetPerpanjanganList());

    public string GenerateNasabahHtml() => _html.GenerateNasabahHtml(_daftarNasabah.Execute());

    /// <summary>
    /// The customer's pawns are filtered by IdNasabah in memory from the full pawn list, while the
    /// loans are fetched by customer id from PinjamanDao.
    /// </summary>
    public string GeneratePerNasabahHtml(Nasabah nasabah) => _html.GeneratePerNasabahHtml(nasabah.Nama,
        _daftarGadai.GetAllWithDetails().FindAll(g => g.IdNasabah == nasabah.Id), _pinjamanDao.GetByNasabah(nasabah.Id));

    /// <summary>
    /// Every loan is loaded with its details, and only those with status AKTIF are kept, filtered
    /// in memory.
    /// </summary>
    public string GeneratePinjamanAktifHtml() =>
        _html.GeneratePinjamanAktifHtml(_pinjamanDao.GetAllWithDetails().FindAll(p => p.Status == StatusPinjaman.AKTIF));

    public string GenerateLelangHtml() => _html.GenerateLelangHtml(_lelangDao.GetAllWithDetails());

    /// <summary>
    /// When ShowHtml is unset, the null-conditional call skips evaluating its arguments, so no
    /// report HTML is built at all.
    /// </summary>
    [RelayCommand] private void LihatHarian() => ShowHtml?.Invoke(GenerateHarianHtml(), "Laporan Transaksi Harian");
    [RelayCommand] private void LihatBulanan() => ShowHtml?.Invoke(GenerateBulananHtml(), "Laporan Transaksi Bulanan");
    [RelayCommand] private void LihatBarangGadaian() => ShowHtml?.Invoke(GenerateBarangGadaianHtml(), "Laporan Barang Gadaian");
    [RelayCommand] private void LihatGadaiAktif() => ShowHtml?.Invoke(GenerateGadaiAktifHtml(), "Laporan Gadai Aktif");
    [RelayCommand] private void LihatJatuhTempo() => ShowHtml?.Invoke(GenerateJatuhTempoHtml(), "Laporan Jatuh Tempo");
    [RelayCommand] private void LihatPerpanjangan() => ShowHtml?.Invoke(GeneratePerpanjanganHtml(), "Laporan Perpanjangan");
    [RelayCommand] private void LihatNasabah() => ShowHtml?.Invoke(GenerateNasabahHtml(), "Laporan Daftar Nasabah");
    /// <summary>
    /// The command parameter is the customer to report on; its name also goes into the window
    /// title.
    /// </summary>
    [RelayCommand] private void LihatPerNasabah(Nasabah nasabah) => ShowHtml?.Invoke(GeneratePerNasabahHtml(nasabah), "Riwayat Nasabah - " + nasabah.Nama);
    [RelayCommand] private void LihatPinjamanAktif() => ShowHtml?.Invoke(GeneratePinjamanAktifHtml(), "Laporan Pinjaman Aktif");
    [RelayCommand] private void LihatLelang() => ShowHtml?.Invoke(GenerateLelangHtml(), "Laporan Lelang");

    /// <summary>
    /// Tanggal kalender sebagai Unix ms tengah malam waktu lokal, seperti DateTimeUtil.
    /// </summary>
    private static long KeMs(DateTime tgl) =>
        new DateTimeOffset(tgl.Date).ToUnixTimeMilliseconds();
}
