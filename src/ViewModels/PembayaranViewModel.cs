/*
 * Loads one pawn's figures and payment history, takes a payment against it, and prints a payoff
 * receipt once the pawn is settled. LoadDetail must run before Bayar: it stores the pawn id in
 * _loadedId, fills the display fields, computes the outstanding amount and prefills JumlahBayar
 * with it. Bayar validates the input, passes the id, amount and method to the payment service,
 * reloads the same pawn, and keeps the result only when it reports the pawn paid off. CetakNota
 * combines that kept result with the reloaded fields.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels;

/// <summary>
/// Pembayaran gadai lewat ProsesPembayaranService: sisa = pinjaman + denda - yang sudah dibayar,
/// sama dengan aturan service itu. Bunga hanya ditampilkan.
/// </summary>
public partial class PembayaranViewModel : ObservableObject
{
    private readonly GadaiDao _gadaiDao;
    private readonly NasabahDao _nasabahDao;
    private readonly BarangDao _barangDao;
    private readonly PembayaranDao _pembayaranDao;
    private readonly HitungBungaService _hitungBunga;
    private readonly HitungDendaService _hitungDenda;
    private readonly ProsesPembayaranService _prosesPembayaran;
    private readonly NotaPrinter _notaPrinter;
    private readonly NotificationService _notif;
    /// <summary>
    /// Id of the pawn on screen. It is null until LoadDetail finds a pawn, and an id that is not
    /// found later leaves it unchanged.
    /// </summary>
    private string? _loadedId;
    /// <summary>
    /// The payment result that settled the pawn. Bayar sets it only when IsLunas, and it is the
    /// only source of the fine and the payment date printed on the receipt.
    /// </summary>
    private ProsesPembayaranResult? _hasilLunas;

    // ── Data gadai ──
    [ObservableProperty] private string _nomorBon = string.Empty;
    [ObservableProperty] private string _nasabahNama = string.Empty;
    [ObservableProperty] private string _barangNama = string.Empty;
    [ObservableProperty] private long _jumlahPinjaman;
    [ObservableProperty] private string _tglJatuhTempoStr = string.Empty;
    [ObservableProperty] private string _statusGadai = string.Empty;
    [ObservableProperty] private double _bungaPersen;
    [ObservableProperty] private double _bunga;
    [ObservableProperty] private long _denda;
    [ObservableProperty] private long _sudahDibayar;
    [ObservableProperty] private long _sisaTagihan;

    // ── Pembayaran ──
    [ObservableProperty] private long _jumlahBayar;
    [ObservableProperty] private string _metodeBayar = "TUNAI";
    public List<string> MetodeBayarList { get; } = new() { "TUNAI", "TRANSFER" };

    [ObservableProperty] private string _hasilMessage = string.Empty;
    [ObservableProperty] private bool _hasResult;
    [ObservableProperty] private bool _canCetak;

    // ── Riwayat pembayaran ──
    [ObservableProperty] private bool _hasRiwayat;
    public ObservableCollection<RiwayatPembayaranItem> RiwayatPembayaran { get; } = new();

    public PembayaranViewModel(
        GadaiDao gadaiDao,
        NasabahDao nasabahDao,
        BarangDao barangDao,
        PembayaranDao pembayaranDao,
        HitungBungaService hitungBunga,
        HitungDendaService hitungDenda,
        ProsesPembayaranService prosesPembayaran,
        NotaPrinter notaPrinter,
        NotificationService notif)
    {
        _gadaiDao = gadaiDao;
        _nasabahDao = nasabahDao;
        _barangDao = barangDao;
        _pembayaranDao = pembayaranDao;
        _hitungBunga = hitungBunga;
        _hitungDenda = hitungDenda;
        _prosesPembayaran = prosesPembayaran;
        _notaPrinter = notaPrinter;
        _notif = notif;
    }

    partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

    // ─────────────────────────────────
    // LOAD DETAIL
    // ─────────────────────────────────
    public void LoadDetail(string idGadai)
    {
        var g = _gadaiDao.GetById(idGadai);
        // An unknown id leaves _loadedId and every displayed field as they were.
        if (g == null) return;
        _loadedId = idGadai;
        // Cleared on every load, so opening another pawn, or the reload inside Bayar, disables
        // printing until Bayar sets it again.
        CanCetak = false;

        bool lunas = g.Status == GadaiStatus.LUNAS;
        NomorBon = g.NomorBon;
        NasabahNama = _nasabahDao.GetById(g.IdNasabah)?.Nama ?? "-";
        BarangNama = _barangDao.GetById(g.IdBarang)?.Nama ?? "-";
        JumlahPinjaman = g.JumlahPinjaman;
        // TglJatuhTempo is held as Unix milliseconds and shown as a local day/month/year date.
        TglJatuhTempoStr = DateTimeOffset.FromUnixTimeMilliseconds(g.TglJatuhTempo).LocalDateTime.ToString("dd/MM/yyyy");
        StatusGadai = g.Status.ToString();
        var bunga = _hitungBunga.HitungDariGadai(idGadai);
        // A null interest result shows as 0 percent and 0 interest; neither value takes part in
        // SisaTagihan.
        BungaPersen = bunga?.PersenBunga ?? 0;
        Bunga = bunga?.Bunga ?? 0;
        // A paid-off pawn accrues no more fine and owes nothing.
        Denda = lunas ? 0 : _hitungDenda.Execute(idGadai);
        SudahDibayar = _pembayaranDao.GetTotalByGadai(idGadai);
        // Interest is left out of the amount owed. Example: loan 1,000,000, fine 50,000 and
        // 300,000 already paid gives 750,000; if payments exceed loan plus fine, Math.Max holds
        // the result at 0.
        SisaTagihan = lunas ? 0 : Math.Max(0, JumlahPinjaman + Denda - SudahDibayar);
        // Prefilled with the whole remainder, so by default the user pays everything still owed.
        JumlahBayar = SisaTagihan;
        MuatRiwayat();
        // For an unpaid pawn this also clears any earlier message, which hides the result area
        // through OnHasilMessageChanged.
        HasilMessage = lunas ? "⚠️ Gadai ini sudah lunas." : string.Empty;
    }

    private void MuatRiwayat()
    {
        RiwayatPembayaran.Clear();
        // Newest payment first. _loadedId is never null here because LoadDetail sets it before
        // calling this method.
        foreach (var p in _pembayaranDao.GetByGadai(_loadedId!).OrderByDescending(p => p.TglBayar))
        {
            RiwayatPembayaran.Add(new RiwayatPembayaranItem
            {
                Id = p.Id,
                TglDisplay = DateTimeOffset.FromUnixTimeMilliseconds(p.TglBayar).LocalDateTime.ToString("dd/MM/yyyy HH:mm"),
                Status = p.Status.ToString(),
                Metode = p.MetodeBayar,
                JumlahBayar = p.JumlahBayar,
                Denda = p.Denda
            });
        }
        HasRiwayat = RiwayatPembayaran.Count > 0;
    }

    // ─────────────────────────────────
    // BAYAR
    // ─────────────────────────────────
    [RelayCommand]
    private void Bayar()
    {
        try
        {
            // Every check throws, so all failures end in the single catch below and are shown as a
            // message.
            if (string.IsNullOrEmpty(_loadedId))
                throw new InvalidOperationException("Pilih gadai terlebih dahulu");
            if (JumlahBayar <= 0)
                throw new ArgumentException("Jumlah bayar harus > 0");
            // The status is read fresh from the DAO rather than taken from StatusGadai, so a pawn
            // paid off since loading is still refused; an id that is no longer found passes this
            // check.
            if (_gadaiDao.GetById(_loadedId)?.Status == GadaiStatus.LUNAS)
                throw new InvalidOperationException("Gadai sudah lunas — tidak bisa dibayar lagi");

            var hasil = _prosesPembayaran.Execute(_loadedId, JumlahBayar, MetodeBayar);
            // The reload must come before CanCetak is set, because LoadDetail resets CanCetak to
            // false; swapping the order would leave printing disabled after a payoff.
            LoadDetail(_loadedId);
            _hasilLunas = hasil.IsLunas ? hasil : null;
            CanCetak = hasil.IsLunas;

            // The figures come from the service result rather than from the reloaded fields, and a
            // negative SisaKewajiban is shown as 0.
            HasilMessage = (hasil.IsLunas ? "✅ Pembayaran berhasil — gadai LUNAS!" : "✅ Pembayaran sebagian berhasil!")
                + $"{Environment.NewLine}Dibayar: Rp {hasil.Pembayaran.JumlahBayar:N0}"
                + $"{Environment.NewLine}Denda: Rp {hasil.Denda:N0}"
                + $"{Environment.NewLine}ℹ️ Sisa: Rp {Math.Max(0, hasil.SisaKewajiban):N0}";
            _notif.ShowSuccess("✅ Pembayaran gadai berhasil");
        }
        catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
        {
            HasilMessage = $"❌ Error: {ex.Message}";
        }
    }

    // ─────────────────────────────────
    // CETAK NOTA PELUNASAN
    // ─────────────────────────────────
    [RelayCommand]
    private void CetakNota()
    {
        // Both guards are needed, because loading another pawn clears CanCetak while _hasilLunas
        // still holds the earlier result.
        if (_hasilLunas == null || !CanCetak) return;
        // The total is everything paid on the pawn, fines included.
        var nota = NotaHelper.CreateNotaPelunasan(NomorBon, NasabahNama, BarangNama, JumlahPinjaman,
            BungaPersen, _hasilLunas.Denda, SudahDibayar, _hasilLunas.Pembayaran.TglBayar);
        _notaPrinter.Print(nota);
    }
}
