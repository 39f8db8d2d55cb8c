/*
 * Takes a payment on a pawn and settles the pawn when the payment covers what is still owed.
 * Execute loads the gadai and accepts only AKTIF or DIPERPANJANG. It computes the late fee with
 * HitungDenda, subtracts all earlier payments from loan plus fee, and inserts a Pembayaran marked
 * LUNAS or SEBAGIAN. A full payment also sets the gadai to LUNAS, and every payment is logged as a
 * BAYAR transaction with the same timestamp.
 */
using System;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services
{
    public class ProsesPembayaranService
    {
        private readonly PembayaranDao _pembayaranDao;
        private readonly GadaiDao _gadaiDao;
        private readonly TransaksiDao _transaksiDao;
        private readonly IdGenerator _idGen;
        private readonly DateTimeUtil _dt;

        public ProsesPembayaranService(
            PembayaranDao pembayaranDao,
            GadaiDao gadaiDao,
            TransaksiDao transaksiDao,
            IdGenerator idGen,
            DateTimeUtil dt)
        {
            _pembayaranDao = pembayaranDao;
            _gadaiDao = gadaiDao;
            _transaksiDao = transaksiDao;
            _idGen = idGen;
            _dt = dt;
        }

        public ProsesPembayaranResult Execute(string idGadai, long jumlahBayar, string metodeBayar)
        {
            var gadai = _gadaiDao.GetById(idGadai)
                ?? throw new InvalidOperationException("Gadai tidak ditemukan");

            if (gadai.Status != GadaiStatus.AKTIF && gadai.Status != GadaiStatus.DIPERPANJANG)
                throw new InvalidOperationException("Gadai sudah tidak aktif");

            var now = _dt.Now();
            var denda = HitungDenda(gadai, now);
            var totalKewajiban = gadai.JumlahPinjaman + denda;
            // Earlier payments are summed before the new one is inserted, so the current amount is
            // not counted here.
            var totalBayarSebelumnya = _pembayaranDao.GetTotalByGadai(idGadai);
            var sisa = totalKewajiban - totalBayarSebelumnya;
            // If earlier payments exceed the obligation, sisa is clamped to 0, and any further
            // payment, even 0, then counts as full.
            if (sisa < 0) sisa = 0;

            // Example: loan 1,000,000, fee 10,000 and 400,000 paid earlier give sisa 610,000;
            // paying 610,000 or more is LUNAS, while paying 500,000 is SEBAGIAN with 110,000 left.
            var isLunas = jumlahBayar >= sisa;
            var status = isLunas ? PembayaranStatus.LUNAS : PembayaranStatus.SEBAGIAN;

            var pembayaran = new Pembayaran
            {
                Id = _idGen.NewId("BYR"),
                IdGadai = idGadai,
                JumlahBayar = jumlahBayar,
                Denda = denda,
                Status = status,
                MetodeBayar = metodeBayar,
                TglBayar = now
            };
            _pembayaranDao.Insert(pembayaran);

            if (isLunas)
            {
                _gadaiDao.UpdateStatus(idGadai, GadaiStatus.LUNAS);
            }

            _transaksiDao.Insert(new Transaksi
            {
                Id = _idGen.NewId("TRX"),
                IdGadai = idGadai,
                Jenis = TransaksiJenis.BAYAR,
                Jumlah = jumlahBayar,
                Keterangan = $"Pembayaran - {metodeBayar}",
                CreatedAt = now
            });

            return new ProsesPembayaranResult
            {
                Pembayaran = pembayaran,
                Denda = denda,
                IsLunas = isLunas,
                SisaKewajiban = Math.Max(0, sisa - jumlahBayar)
            };
        }

        /// <summary>
        /// Public, so the fee can be computed without taking a payment; now and TglJatuhTempo are
        /// Unix milliseconds.
        /// </summary>
        public long HitungDenda(Gadai gadai, long now)
        {
            // Paying exactly at the due time, or earlier, costs nothing.
            if (now <= gadai.TglJatuhTempo) return 0;
            // Days late round down, and at least one day is charged: 25 hours late counts as 1
            // day, giving 5,000 on a 1,000,000 loan, always based on the full JumlahPinjaman and
            // not on the remaining balance.
            var hariTelat = (now - gadai.TglJatuhTempo) / 86400000L;
            // Denda 0.5% per hari dari pokok pinjaman
            return (long)(gadai.JumlahPinjaman * 0.005 * Math.Max(1, hariTelat));
        }
    }

    /// <summary>
    /// SisaKewajiban is the amount still owed after this payment, never below 0.
    /// </summary>
    public class ProsesPembayaranResult
    {
        public Pembayaran Pembayaran { get; set; } = null!;
        public long Denda { get; set; }
        public bool IsLunas { get; set; }
        public long SisaKewajiban { get; set; }
    }
}
