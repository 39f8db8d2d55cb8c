/*
 * Takes payments on one non-pawn loan instalment at a time. LoadPinjaman reads the loan, finds the
 * next instalment number and its principal and interest from the PinjamanService schedule, and
 * works out a late fine from the due date. Property-change hooks then keep the total bill, the
 * principal part of the amount paid and the remaining principal in step as the fine, interest or
 * amount change. Bayar stores one transaction, closes the loan when no principal remains, and
 * reloads the screen for the next instalment. CetakNota reprints the stored payment and is enabled
 * only after a successful Bayar.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels
{
    /// <summary>
    /// Pembayaran angsuran pinjaman non-gadai, di halaman terpisah tanpa Gadai/Nasabah: data
    /// ditarik langsung dari nomor pinjaman. Angsuran dari PinjamanService.HitungAngsuran(),
    /// denda dari DendaPerHari per angsuran, dan transaksi pembayaran selalu berstatus LUNAS.
    /// </summary>
    public partial class PinjamanBayarViewModel : ObservableObject
    {
        private readonly PinjamanDao _pinjamanDao;
        private readonly PinjamanService _pinjamanService;
        private readonly PinjamanTransaksiDao _transaksiDao;
        private readonly NotaBayarPinjamanService _notaBayar;
        private readonly NotificationService _notif;
        /// <summary>
        /// Id of the loan on screen; null until LoadPinjaman runs, and the hooks, Bayar and
        /// CetakNota do nothing or fail while it is empty.
        /// </summary>
        private string? _loadedId;

        // ── Properti yang di-load dari pinjaman ──
        [ObservableProperty] private string _idPinjaman = string.Empty;
        [ObservableProperty] private string _pinjamanInfo = string.Empty;
        [ObservableProperty] private string _nomorPinjaman = string.Empty;
        [ObservableProperty] private long _jumlahPinjaman;
        [ObservableProperty] private double _bungaPersen;
        [ObservableProperty] private string _periodeStr = string.Empty;
        [ObservableProperty] private string _metodeStr = string.Empty;
        [ObservableProperty] private string _statusPinjaman = string.Empty;
        [ObservableProperty] private string _hasilMessage = string.Empty;

        // ── Metode bayar ──
        [ObservableProperty] private string _metodeBayar = "TUNAI";
        /// <summary>
        /// Choices for MetodeBayar; the value chosen is copied as text into each stored
        /// transaction.
        /// </summary>
        public List<string> MetodeBayarList { get; } = new()
        {
            "TUNAI", "TRANSFER"
        };

        // ── Ada pesan hasil untuk ditampilkan ──
        [ObservableProperty] private bool _hasResult;

        // ── Cetak nota setelah bayar ──
        [ObservableProperty] private bool _canCetak;

        // ── Riwayat angsuran ──
        [ObservableProperty] private bool _hasRiwayatAngsuran;
        /// <summary>
        /// Stored payments of the loaded loan, newest first, refilled after loading and after each
        /// payment.
        /// </summary>
        public ObservableCollection<PinjamanTransaksi> RiwayatAngsuran { get; } = new();

        [ObservableProperty] private double _dendaPerHari;
        /// <summary>
        /// Set for the length of one Bayar call, so a repeated click cannot store the payment
        /// twice; CanSave reads it.
        /// </summary>
        private bool _isSaving;
        [ObservableProperty] private string _dendaInfo = string.Empty;
        [ObservableProperty] private long _hariTerlambat;
        [ObservableProperty] private long _angsuranKe;
        [ObservableProperty] private string _angsuranLabel = string.Empty;
        [ObservableProperty] private long _angsuranPokok;
        [ObservableProperty] private long _angsuranBunga;
        [ObservableProperty] private long _denda;
        [ObservableProperty] private long _totalTagihan;
        [ObservableProperty] private long _jumlahDibayar;
        [ObservableProperty] private long _pokokDibayar;
        /// <summary>
        /// Principal still owed before this payment: the SisaPokok of the loan's last stored
        /// transaction, or the full loan amount when none exist.
        /// </summary>
        private long _sisaSebelum;

        [ObservableProperty] private string _sisaPokokSebelumStr = string.Empty;
        [ObservableProperty] private string _sisaPokokSesudahStr = string.Empty;

        public PinjamanBayarViewModel(
            PinjamanDao pinjamanDao,
            PinjamanService pinjamanService,
            PinjamanTransaksiDao transaksiDao,
            NotaBayarPinjamanService notaBayar,
            NotificationService notif)
        {
            _pinjamanDao = pinjamanDao;
            _pinjamanService = pinjamanService;
            _transaksiDao = transaksiDao;
            _notaBayar = notaBayar;
            _notif = notif;
        }

        partial void OnHasilMessageChanged(string value)
        {
            // The result panel is visible exactly when there is a message.
            HasResult = !string.IsNullOrEmpty(value);
        }

        partial void OnDendaPerHariChanged(double value)
        {
            // Changing the fine rate re-reads the loan and recomputes the fine; before any loan is
            // loaded nothing happens.
            if (string.IsNullOrEmpty(_loadedId)) return;
            var p = _pinjamanDao.GetById(_loadedId);
            if (p != null)
                HitungDendaOtomatis(p);
        }

        /// <summary>
        /// Interest and fine changes rebuild the total, while amount changes only re-split the
        /// amount, so typing an amount never changes the bill.
        /// </summary>
        partial void OnAngsuranBungaChanged(long value) => Recalculate();

        partial void OnDendaChanged(long value) => Recalculate();

        partial void OnJumlahDibayarChanged(long value) => RecalculatePokok();

        // ─────────────────────────────────
        // LOAD PINJAMAN
        // ─────────────────────────────────
        public void LoadPinjaman(string idPinjaman)
        {
            // The id is kept before the lookup, so an unknown id still leaves it set, and the
            // lookup then returns with the old figures on screen.
            _loadedId = idPinjaman;
            IdPinjaman = idPinjaman;
            // A receipt belongs to a payment made on the loan shown, so loading clears it.
            CanCetak = false;
            var p = _pinjamanDao.GetById(idPinjaman);
            if (p == null) return;

            // A paid-off loan shows only its number, status and a warning; the instalment and
            // amount fields are left as they were.
            if (p.Status == Models.Enums.StatusPinjaman.LUNAS)
            {
                HasilMessage = "⚠️ Pinjaman ini sudah lunas.";
                NomorPinjaman = p.NomorPinjaman;
                StatusPinjaman = "✅ Lunas";
                return;
            }

            NomorPinjaman = p.NomorPinjaman;
            JumlahPinjaman = p.JumlahPinjaman;
            BungaPersen = p.BungaPersen;
            PeriodeStr = p.Periode.ToString();
            MetodeStr = p.Metode.ToString();
            StatusPinjaman = "🟢 Aktif";
            DendaPerHari = p.DendaPerHari;

            // Hitung angsuran ke-
            int angsuranTerakhir = _transaksiDao.GetAngsuranTerakhir(idPinjaman);
            // Instalment numbers are 1-based: with 3 stored payments the next is 4.
            AngsuranKe = angsuranTerakhir + 1;

            // Hitung jadwal angsuran via PinjamanService
            var jadwal = _pinjamanService.HitungAngsuran(
                p.JumlahPinjaman, p.BungaPersen, p.Metode, p.JangkaWaktu);

            if (jadwal.Count > 0)
            {
                // Past the end of the schedule the last row is reused: with 12 rows and AngsuranKe
                // 14, idx 13 becomes 11, while the label still reads "14 dari 12".
                int idx = (int)AngsuranKe - 1;
                if (idx >= jadwal.Count)
                    idx = jadwal.Count - 1;
                AngsuranPokok = jadwal[idx].Pokok;
                AngsuranBunga = jadwal[idx].Bunga;
                AngsuranLabel = $"Angsuran ke-{AngsuranKe} dari {jadwal.Count}";

                // Hitung sisa pokok sebelum
                var transaksiSebelum = _transaksiDao.GetByIdPinjaman(idPinjaman);
                _sisaSebelum = transaksiSebelum.Count > 0
                    ? transaksiSebelum.Last().SisaPokok
                    : p.JumlahPinjaman;
                SisaPokokSebelumStr = $"Rp {_sisaSebelum:N0}";
            }

            // Hitung denda otomatis
            HitungDendaOtomatis(p);

            // Hitung default JumlahDibayar = total tagihan. The amount is cleared first: the
            // AngsuranBunga hook above already filled it before the fine was known, and an earlier
            // loan's amount would otherwise be kept.
            JumlahDibayar = 0;
            // With JumlahDibayar at 0, Recalculate sets it to TotalTagihan, which in turn fires
            // RecalculatePokok.
            Recalculate();
            PinjamanInfo = $"#{p.NomorPinjaman} — Rp {p.JumlahPinjaman:N0}";
            HasilMessage = string.Empty;
            // Called after HasilMessage is cleared, so the history reflects the loan just loaded.
            MuatRiwayatAngsuran();
        }

        private void MuatRiwayatAngsuran()
        {
            RiwayatAngsuran.Clear();
            if (!string.IsNullOrEmpty(_loadedId))
            {
                var daftar = _transaksiDao.GetByIdPinjaman(_loadedId);
                daftar.Reverse(); // urut terbaru di atas
                foreach (var t in daftar)
                    RiwayatAngsuran.Add(t);
                // Shows the history list only when the loan has at least one stored payment.
                HasRiwayatAngsuran = daftar.Count > 0;
            }
        }

        // ─────────────────────────────────
        // HITUNG DENDA OTOMATIS
        // Denda dihitung dari tgl jatuh tempo
        // Denda = AngsuranPokok * (DendaPerHari/100) * harinya
        // ─────────────────────────────────
        private void HitungDendaOtomatis(PinjamanNonGadai p)
        {
            // A rate of zero or less means no fine, whatever the due date.
            if (DendaPerHari <= 0 || p == null)
            {
                HariTerlambat = 0;
                Denda = 0;
                DendaInfo = "";
                return;
            }

            // Hitung tgl jatuh tempo angsuran berikutnya
            long tglJatuhTempo;
            switch (p.Periode)
            {
                case PeriodeBunga.HARIAN:
                    // Due dates are counted from the loan date in milliseconds (86400000 per day),
                    // so daily instalment 3 falls due 3 days after TglPinjaman.
                    tglJatuhTempo = p.TglPinjaman + (AngsuranKe * 86400000L);
                    break;
                case PeriodeBunga.MINGGUAN:
                    tglJatuhTempo = p.TglPinjaman + (AngsuranKe * 7 * 86400000L);
                    break;
                case PeriodeBunga.BULANAN:
                    // Months are added to the UTC instant with calendar rules, which clamp to
                    // month end: a loan on 31 January has instalment 1 due on the last day of
                    // February.
                    var tglBatas = System.DateTimeOffset.FromUnixTimeMilliseconds(p.TglPinjaman);
                    tglBatas = tglBatas.AddMonths((int)AngsuranKe);
                    tglJatuhTempo = tglBatas.ToUnixTimeMilliseconds();
                    break;
                default:
                    // Periode lain: 30 hari
                    tglJatuhTempo = p.TglPinjaman + (AngsuranKe * 30L * 86400000L);
                    break;
            }

            long now = System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (now > tglJatuhTempo)
            {
                // Whole days late, rounded down; being late by less than one day still counts as
                // one day.
                HariTerlambat = (now - tglJatuhTempo) / 86400000L;
                if (HariTerlambat < 1) HariTerlambat = 1;
                // Fine is a percentage of the principal per day, truncated: principal 1,000,000,
                // rate 0.5 and 3 days gives 1,000,000 × 0.005 × 3 = 15,000.
                Denda = (long)(AngsuranPokok * (DendaPerHari / 100.0) * HariTerlambat);
                DendaInfo = $"Terlambat {HariTerlambat} hari | Denda {DendaPerHari}% * {HariTerlambat} hari = Rp {Denda:N0}";
            }
            else
            {
                HariTerlambat = 0;
                Denda = 0;
                DendaInfo = "";
            }
        }

        // ─────────────────────────────────
        // RECALCULATE
        // ─────────────────────────────────
        private void Recalculate()
        {
            // The bill is always principal plus interest plus fine of the current instalment.
            TotalTagihan = AngsuranPokok + AngsuranBunga + Denda;
            // An amount of zero or less is replaced by the full bill; a positive amount already
            // entered is kept and only re-split.
            if (JumlahDibayar <= 0) JumlahDibayar = TotalTagihan;
            else RecalculatePokok();
        }

        private void RecalculatePokok()
        {
            // Interest and fine are taken first from the amount: paying 500,000 with interest
            // 100,000 and fine 15,000 leaves 385,000 for principal; paying less than interest plus
            // fine puts 0 on principal.
            long pokok = JumlahDibayar - AngsuranBunga - Denda;
            PokokDibayar = pokok > 0 ? pokok : 0;
            long sisaBaru = _sisaSebelum - PokokDibayar;
            // Below zero is shown as Rp 0 here only; Bayar computes its own remainder.
            SisaPokokSesudahStr = $"Rp {(sisaBaru > 0 ? sisaBaru : 0):N0}";
        }

        // ─────────────────────────────────
        // BAYAR
        // ─────────────────────────────────
        [RelayCommand(CanExecute = nameof(CanSave))]
        private void Bayar()
        {
            // Second guard beside CanSave, for a call that arrives while a save is still running.
            if (_isSaving) return;
            _isSaving = true;
            try
            {
                if (string.IsNullOrEmpty(_loadedId))
                    throw new System.InvalidOperationException("Pilih pinjaman terlebih dahulu");

                if (JumlahDibayar <= 0)
                    throw new System.ArgumentException("Jumlah bayar harus > 0");

                var p = _pinjamanDao.GetById(_loadedId!);
                if (p == null)
                    throw new System.InvalidOperationException("Pinjaman tidak ditemukan");

                if (p.Status == Models.Enums.StatusPinjaman.LUNAS)
                    throw new System.InvalidOperationException("Pinjaman sudah lunas — tidak bisa dibayar lagi");

                // The instalment number is read again from storage rather than taken from
                // AngsuranKe.
                int angsuranBaru = _transaksiDao.GetAngsuranTerakhir(_loadedId!) + 1;
                // Not clamped: overpaying principal stores a remainder below zero, which still
                // counts as paid off below.
                long sisaPokok = _sisaSebelum - PokokDibayar;

                var transaksi = new PinjamanTransaksi
                {
                    Id = "BYR" + System.DateTimeOffset.Now.ToUnixTimeMilliseconds().ToString("x8") + System.Random.Shared.Next(1000).ToString("D3"),
                    IdPinjaman = _loadedId!,
                    AngsuranKe = angsuranBaru,
                    JumlahBayar = JumlahDibayar,
                    BungaBayar = AngsuranBunga,
                    Denda = Denda,
                    PokokBayar = PokokDibayar,
                    SisaPokok = sisaPokok,
                    MetodeBayar = MetodeBayar,
                    TglBayar = System.DateTimeOffset.Now.ToUnixTimeMilliseconds(),
                    Status = "LUNAS"
                };

                // The history is refreshed right after the insert so the new row appears even if a
                // later step throws.
                _transaksiDao.Insert(transaksi);
                MuatRiwayatAngsuran();

                // The payment that clears the principal closes the loan, so later payments are
                // refused and its collateral can be picked up.
                // LoadPinjaman below then shows it as Lunas.
                if (sisaPokok <= 0)
                    _pinjamanService.Lunas(_loadedId!);

                HasilMessage = $"✅ Pembayaran angsuran #{angsuranBaru} berhasil!"
                    + $"{System.Environment.NewLine}Pokok: Rp {PokokDibayar:N0}"
                    + $"{System.Environment.NewLine}Bunga: Rp {AngsuranBunga:N0}"
                    + $"{System.Environment.NewLine}Denda: Rp {Denda:N0}"
                    + $"{System.Environment.NewLine}Total: Rp {JumlahDibayar:N0}"
                    + $"{System.Environment.NewLine}ℹ️ Sisa pokok: Rp {sisaPokok:N0}"
                    + (sisaPokok <= 0 ? $"{System.Environment.NewLine}✅ Pinjaman lunas" : "");

                // The screen moves on to the next instalment as stored, so a second Bayar does not
                // repeat this one; the message of this payment stays.
                var pesan = HasilMessage;
                // LoadPinjaman clears HasilMessage and CanCetak, so the message is saved before
                // and restored after it.
                LoadPinjaman(_loadedId!);
                HasilMessage = pesan;

                _notif.ShowSuccess("✅ Pembayaran pinjaman berhasil");
                // Set after LoadPinjaman, which would otherwise reset it.
                CanCetak = true;
            }
            catch (System.Exception ex)
            {
                // Validation errors and storage errors alike end up as the on-screen message;
                // nothing is rethrown.
                HasilMessage = $"❌ Error: {ex.Message}";
            }
            finally
            {
                _isSaving = false;
                // Tells the button to re-query CanSave now that the guard is released.
                BayarCommand.NotifyCanExecuteChanged();
            }
        }

        private bool CanSave() => !_isSaving;

        // ─────────────────────────────────
        // CETAK NOTA
        // ─────────────────────────────────
        [RelayCommand]
        private void CetakNota()
        {
            // CanCetak is true only after a successful Bayar on the loan now loaded.
            if (string.IsNullOrEmpty(_loadedId) || !CanCetak) return;
            // The receipt prints the payment just stored (the latest instalment); the screen already
            // shows the next one.
            var t = _transaksiDao.GetByIdPinjaman(_loadedId).Last();
            // Amounts come from the stored transaction, not from the screen fields, which already
            // hold the next instalment.
            _notaBayar.Print(_loadedId, t.PokokBayar, t.BungaBayar, t.Denda, t.JumlahBayar, t.MetodeBayar);
        }
    }
}
