/*
 * Carries one installment row with its fields already formatted as strings for display, beside raw
 * long amounts. The strings and the longs are separate properties, so each must be filled on its
 * own.
 */
namespace Lanlanex.WPF.Models
{
    // Model khusus tampilan — sudah diformat dari Unix ms ke string
    public class AngsuranTagihanDisplay
    {
        public int AngsuranKe { get; set; }
        public string TglJatuhTempoDisplay { get; set; } = "-";
        public string TglBayarDisplay { get; set; } = "-";
        public string PokokRp { get; set; } = "-";
        public string BungaRp { get; set; } = "-";
        public string DendaRp { get; set; } = "-";
        public string TotalRp { get; set; } = "-";
        public string SisaRp { get; set; } = "-";
        public string Status { get; set; } = "BELUM";
        /// <summary>
        /// Only an exact match on "LUNAS" gives the first colour, and every other status, including
        /// lowercase, gets the second.
        /// </summary>
        public string StatusColor => Status == "LUNAS" ? "#2e7d32" : "#999";
        public long Pokok { get; set; } = 0;
        public long Bunga { get; set; } = 0;
        public long Denda { get; set; } = 0;
        public long Total { get; set; } = 0;
        public long Sisa { get; set; } = 0;
    }
}
