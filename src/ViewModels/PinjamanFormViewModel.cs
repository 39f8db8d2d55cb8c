/*
 * Creates a non-pawn loan, or opens a stored one in which only the note can change, and keeps a
 * projected installment schedule and total interest on screen. Customer and collateral arrive
 * through SetNasabah and SetBarang, which keep the ids privately and show the labels. Changing the
 * amount, rate, method or term recomputes the schedule through the loan service; LoadForEdit sets
 * those same fields, so opening a loan recomputes it too. Simpan either updates the note of the
 * opened loan, or validates, creates a new loan and reopens it. Cetak prints only once a loan id
 * is known.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Form pinjaman non-gadai. Pinjaman baru disimpan lewat PinjamanService.BuatPinjaman; pinjaman
/// yang dibuka hanya bisa mengubah keterangan, satu-satunya isian yang disimpan PinjamanDao.Update.
/// </summary>
public partial class PinjamanFormViewModel : ObservableObject
{
    private readonly PinjamanDao _pinjamanDao;
    private readonly PinjamanService _pinjamanService;
    private readonly PinjamanPrintService _printService;
    private readonly NasabahDao _nasabahDao;
    private readonly BarangDao _barangDao;
    private readonly NotificationService _notif;
    /// <summary>
    /// Filled only by SetNasabah and SetBarang; an empty value makes Simpan reject a new loan.
    /// </summary>
    private string _idNasabah = string.Empty;
    private string _idBarang = string.Empty;
    /// <summary>
    /// Id of the loan that was opened or just created. Cetak needs it, and the edit branch of
    /// Simpan reads it.
    /// </summary>
    private string? _idPinjaman;

    [ObservableProperty] private string _nasabahLabel = string.Empty;
    [ObservableProperty] private string _barangLabel = string.Empty;
    [ObservableProperty] private string _nomorPinjaman = string.Empty;
    [ObservableProperty] private long _jumlah;
    [ObservableProperty] private double _bungaPersen;
    [ObservableProperty] private double _dendaPerHari;
    /// <summary>
    /// Periode and DendaPerHari have no change handlers and do not enter the schedule; they are
    /// only passed to BuatPinjaman.
    /// </summary>
    [ObservableProperty] private PeriodeBunga _periode = PeriodeBunga.BULANAN;
    [ObservableProperty] private MetodeBunga _metode = MetodeBunga.MENETAP;
    [ObservableProperty] private int _jangkaWaktu;
    [ObservableProperty] private long _biayaAdmin;
    [ObservableProperty] private string _keterangan = string.Empty;
    [ObservableProperty] private long _totalBunga;
    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;
    [ObservableProperty] private bool _canCetak;

    // An opened loan keeps its terms; only keterangan stays editable.
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsBaru))]
    private bool _isEdit;
    /// <summary>
    /// NotifyPropertyChangedFor raises a change for IsBaru whenever IsEdit changes, so bindings to
    /// either value refresh together.
    /// </summary>
    public bool IsBaru => !IsEdit;

    public PeriodeBunga[] PeriodeList { get; } = Enum.GetValues<PeriodeBunga>();
    public MetodeBunga[] MetodeList { get; } = Enum.GetValues<MetodeBunga>();
    public ObservableCollection<Angsuran> JadwalAngsuran { get; } = new();

    public PinjamanFormViewModel(
        PinjamanDao pinjamanDao,
        PinjamanService pinjamanService,
        PinjamanPrintService printService,
        NasabahDao nasabahDao,
        BarangDao barangDao,
        NotificationService notif)
    {
        _pinjamanDao = pinjamanDao;
        _pinjamanService = pinjamanService;
        _printService = printService;
        _nasabahDao = nasabahDao;
        _barangDao = barangDao;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    // The plan follows every field it depends on, so it is on screen before saving.
    partial void OnJumlahChanged(long value) => HitungJadwal();
    partial void OnBungaPersenChanged(double value) => HitungJadwal();
    partial void OnMetodeChanged(MetodeBunga value) => HitungJadwal();
    partial void OnJangkaWaktuChanged(int value) => HitungJadwal();

    private void HitungJadwal()
    {
        JadwalAngsuran.Clear();
        // Each call rebuilds the rows from scratch. The fourth tuple element is discarded, so a
        // row keeps only its number, principal, interest and remaining principal.
        foreach (var (ke, pokok, bunga, _, sisa) in _pinjamanService.HitungAngsuran(Jumlah, BungaPersen, Metode, JangkaWaktu))
            JadwalAngsuran.Add(new Angsuran { AngsuranKe = ke, JumlahPokok = pokok, JumlahBunga = bunga, SisaPokok = sisa });
        // The total is asked of the service separately rather than summed from the rows above.
        TotalBunga = _pinjamanService.HitungTotalBunga(Jumlah, BungaPersen, Metode, JangkaWaktu);
    }

    public void SetNasabah(string id, string label)
    {
        _idNasabah = id;
        NasabahLabel = label;
    }

    public void SetBarang(string id, string label)
    {
        _idBarang = id;
        BarangLabel = label;
    }

    /// <summary>
    /// If the loan is not found, only a message is set: the fields, _idPinjaman and IsEdit keep
    /// their earlier values.
    /// </summary>
    public void LoadForEdit(string idPinjaman)
    {
        var p = _pinjamanDao.GetById(idPinjaman);
        if (p == null)
        {
            HasilMessage = "❌ Error: Pinjaman tidak ditemukan";
            return;
        }

        _idPinjaman = p.Id;
        var n = _nasabahDao.GetById(p.IdNasabah);
        // The label joins name and NIK with a dash, or is "-" when the customer record is missing.
        SetNasabah(p.IdNasabah, n != null ? $"{n.Nama} — {n.Nik}" : "-");
        SetBarang(p.IdBarang, _barangDao.GetById(p.IdBarang)?.Nama ?? "-");
        NomorPinjaman = p.NomorPinjaman;
        Jumlah = p.JumlahPinjaman;
        BungaPersen = p.BungaPersen;
        DendaPerHari = p.DendaPerHari;
        Periode = p.Periode;
        Metode = p.Metode;
        JangkaWaktu = p.JangkaWaktu;
        BiayaAdmin = p.BiayaAdmin;
        Keterangan = p.Keterangan;
        // Set after all fields are filled; this switches the view into edit mode and enables
        // printing.
        IsEdit = true;
        CanCetak = true;
    }

    [RelayCommand]
    private void Simpan()
    {
        try
        {
            // In edit mode the loan is read again and only its note changes, so amounts typed into
            // the form are ignored. A missing loan throws InvalidOperationException, which the
            // same catch turns into a message.
            if (IsEdit)
            {
                var lama = _pinjamanDao.GetById(_idPinjaman!)
                    ?? throw new InvalidOperationException("Pinjaman tidak ditemukan");
                lama.Keterangan = Keterangan;
                _pinjamanDao.Update(lama);
                HasilMessage = "✅ Keterangan pinjaman disimpan";
                _notif.ShowSuccess(HasilMessage);
                return;
            }

            // The checks run in this order, so only the first failure is reported; for example,
            // with no customer and a zero amount the message asks for the customer.
            if (string.IsNullOrEmpty(_idNasabah))
                throw new ArgumentException("Pilih nasabah terlebih dahulu");
            if (string.IsNullOrEmpty(_idBarang))
                throw new ArgumentException("Pilih barang jaminan terlebih dahulu");
            if (Jumlah <= 0)
                throw new ArgumentException("Jumlah pinjaman harus > 0");
            if (JangkaWaktu <= 0)
                throw new ArgumentException("Jangka waktu harus > 0");

            // BungaPersen, BiayaAdmin and DendaPerHari are passed on without any check in this
            // method.
            var p = _pinjamanService.BuatPinjaman(_idNasabah, _idBarang, Jumlah, BungaPersen,
                Periode, Metode, JangkaWaktu, BiayaAdmin, DendaPerHari);
            // BuatPinjaman takes no keterangan, so it is stored by the update that follows.
            if (!string.IsNullOrEmpty(Keterangan))
            {
                p.Keterangan = Keterangan;
                _pinjamanDao.Update(p);
            }

            // The saved loan stays open here, so a second click cannot create it twice.
            LoadForEdit(p.Id);
            // This message replaces any error LoadForEdit set if it could not read the new loan
            // again.
            HasilMessage = $"✅ Pinjaman {p.NomorPinjaman} berhasil disimpan";
            _notif.ShowSuccess(HasilMessage);
        }
        catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    [RelayCommand]
    private void Cetak()
    {
        // Does nothing until a loan has been opened or saved.
        if (_idPinjaman != null) _printService.Print(_idPinjaman);
    }
}
