/*
 * Holds one loan installment with its amounts as longs and its dates as Unix milliseconds.
 * Read-only properties turn these into a total and display strings, recomputed on every read.
 */
using System;

namespace Lanlanex.WPF.Models
{
    public class Angsuran
    {
        public string Id { get; set; } = string.Empty;
        public string IdPinjaman { get; set; } = string.Empty;
        public int AngsuranKe { get; set; }
        public long JumlahPokok { get; set; }
        public long JumlahBunga { get; set; }
        public long Denda { get; set; }
        /// <summary>
        /// Sums principal, interest and penalty, so 100000 + 5000 + 0 gives 105000.
        /// </summary>
        public long Total => JumlahPokok + JumlahBunga + Denda;
        public long SisaPokok { get; set; }
        public long TglJatuhTempo { get; set; }
        /// <summary>
        /// Null marks an unpaid installment, and TglBayarDisplay then shows "-".
        /// </summary>
        public long? TglBayar { get; set; }
        public string Status { get; set; } = "BELUM";
        public string TglJatuhTempoDisplay =>
            DateTimeOffset.FromUnixTimeMilliseconds(TglJatuhTempo).LocalDateTime.ToString("dd/MM/yyyy");
        public string TglBayarDisplay =>
            TglBayar == null ? "-"
            : DateTimeOffset.FromUnixTimeMilliseconds(TglBayar.Value).LocalDateTime.ToString("dd/MM/yyyy");
        /// <summary>
        /// Only an exact "LUNAS" counts as paid, and any other value shows as not paid.
        /// </summary>
        public string StatusDisplay => Status == "LUNAS" ? "✅ Lunas" : "⏳ Belum";
    }
}
