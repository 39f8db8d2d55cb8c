/*
 * Renders each report as a complete HTML page string laid out for A4 printing. Every public
 * Generate method appends A4Header first (stylesheet, business header, title and print time), then
 * its own tables, then A4Footer, which closes body and html; the page is only well formed in that
 * order. Free text such as names, numbers on bons and descriptions goes through Esc before it
 * lands in a cell, and amounts are formatted inline. Row numbers and totals live in locals for
 * each call, so the only state the service holds is the DAO used for the business header.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Data.DAO;

namespace Lanlanex.WPF.Services
{
    public class LaporanHtmlService
    {
        /// <summary>
        /// Supplies the business identity printed at the top of every report; it is read again on
        /// each A4Header call, so edits show up on the next report.
        /// </summary>
        private readonly DataUsahaDao _usahaDao;

        public LaporanHtmlService(DataUsahaDao usahaDao)
        {
            _usahaDao = usahaDao;
        }

        /// <summary>
        /// Opens the page by embedding the stylesheet, then writes the business name, an
        /// address/phone/city line, the report title and the local print time. Body and html are
        /// left open, so callers must finish with A4Footer. When the DAO returns null, the name
        /// falls back to LANLANEX and the info line is left out.
        /// </summary>
        private string A4Header(string title)
        {
            var usaha = _usahaDao.Get();
            var sb = new StringBuilder();
            sb.Append("<html><head><style>");
            // @page asks the print engine for A4 paper with 15 mm margins. The classes defined
            // below (header, title, subtitle, total-row, footer, tgl) are the names the Generate
            // methods put in their markup.
            sb.Append("@page { size: A4; margin: 15mm; }");
            sb.Append("body { font-family: 'Segoe UI', Arial, sans-serif; font-size: 9pt; margin: 0; padding: 0; color: #222; }");
            sb.Append(".header { text-align: center; margin-bottom: 16px; padding-bottom: 10px; border-bottom: 2px solid #1a237e; }");
            sb.Append(".header h1 { font-size: 14pt; margin: 0; color: #1a237e; }");
            sb.Append(".header .info { font-size: 9pt; color: #555; margin-top: 4px; }");
            sb.Append(".title { font-size: 12pt; font-weight: bold; margin: 12px 0 8px 0; color: #333; }");
            sb.Append(".subtitle { font-size: 9pt; color: #777; margin-bottom: 10px; }");
            sb.Append("table { width: 100%; border-collapse: collapse; margin-bottom: 8px; }");
            sb.Append("th, td { border: 1px solid #bbb; padding: 5px 6px; text-align: left; }");
            sb.Append("th { background-color: #e8eaf6; font-size: 8pt; font-weight: bold; color: #1a237e; }");
            sb.Append("td { font-size: 9pt; }");
            // Stripes every second row grey; the print rule further down is what keeps these fills
            // and the header colour from being dropped when printing.
            sb.Append("tr:nth-child(even) { background-color: #f5f5f5; }");
            sb.Append(".total-row { font-weight: bold; background-color: #e8eaf6; }");
            sb.Append(".footer { margin-top: 16px; padding-top: 8px; border-top: 1px solid #ccc; font-size: 8pt; color: #888; text-align: center; }");
            sb.Append(".tgl { font-size: 8pt; color: #999; }");
            sb.Append("@media print { body { -webkit-print-color-adjust: exact; print-color-adjust: exact; } }");
            sb.Append("</style></head><body>");

            sb.Append("<div class='header'>");
            sb.Append("<h1>" + Esc(usaha?.NamaUsaha ?? "LANLANEX") + "</h1>");
            // Each part of the info line is escaped separately, so a missing address, phone or
            // city becomes an empty segment between the separators.
            if (usaha != null)
                sb.Append("<div class='info'>" + Esc(usaha.Alamat) + " | Telp: " + Esc(usaha.Telepon) + " | " + Esc(usaha.Kota) + "</div>");
            sb.Append("</div>");

            sb.Append("<div class='title'>" + Esc(title) + "</div>");
            // The print time comes from the local clock in day/month/year hour:minute form, so two
            // prints of the same data differ here.
            sb.Append("<div class='subtitle'>Tgl Cetak: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + "</div>");
            return sb.ToString();
        }

        /// <summary>
        /// Closes the body and html elements that A4Header opened; the year is read from the local
        /// clock at render time.
        /// </summary>
        private static string A4Footer() =>
            "<div class='footer'>Dicetak dari Sistem Informasi Lanlanex &copy; " + DateTime.Now.Year + "</div></body></html>";

        /// <summary>
        /// Replaces &amp; first so the entities produced by the later replacements are not escaped
        /// a second time: a&lt;b&amp;c becomes a&amp;lt;b&amp;amp;c, whereas doing &lt; first would
        /// turn &amp;lt; into &amp;amp;lt;. Null becomes an empty string.
        /// </summary>
        private static string Esc(string? s) =>
            s?.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;") ?? "";

        /// <summary>
        /// Writes one numbered row per transaction in the order given, then a per-kind summary
        /// table only when the caller passes summary rows.
        /// </summary>
        public string GenerateTransaksiHarianHtml(List<Transaksi> transaksi, List<RingkasanTransaksi> ringkasan, DateTime tanggal)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN TRANSAKSI HARIAN"));
            // The period shown is the day the report covers, as chosen by the caller.
            sb.Append("<div class='subtitle'>Periode: " + tanggal.ToString("dd MMMM yyyy") + "</div>");
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>Jenis</th><th>Keterangan</th><th>Jumlah (Rp)</th><th>Tanggal</th></tr>");
            int no = 0;
            foreach (var t in transaksi)
            {
                no++;
                // CreatedAt is read as Unix milliseconds and shown in local time, so an entry
                // close to midnight can fall on a different day than its UTC stamp.
                var tgl = DateTimeOffset.FromUnixTimeMilliseconds(t.CreatedAt).LocalDateTime.ToString("dd/MM/yyyy");
                // N0 rounds to whole numbers and groups thousands with the current culture's
                // separator, so 1500000 prints as 1,500,000 under an English culture and 1.500.000
                // under an Indonesian one.
                sb.Append($"<tr><td>{no}</td><td>{Esc(t.Jenis.ToString())}</td><td>{Esc(t.Keterangan)}</td><td style='text-align:right'>Rp {t.Jumlah:N0}</td><td>{tgl}</td></tr>");
            }
            sb.Append("</table>");

            // With no summary rows, the heading and table are skipped entirely rather than drawn
            // empty.
            if (ringkasan.Count > 0)
            {
                sb.Append("<div class='title' style='font-size:10pt'>Ringkasan</div>");
                sb.Append("<table>");
                sb.Append("<tr><th>Jenis</th><th>Total (Rp)</th><th>Jumlah Transaksi</th></tr>");
                foreach (var r in ringkasan)
                    sb.Append($"<tr><td>{Esc(r.Jenis.ToString())}</td><td style='text-align:right'>Rp {r.Total:N0}</td><td style='text-align:right'>{r.Count}</td></tr>");
                sb.Append("</table>");
            }
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Lists every pawn passed in, summing JumlahPinjaman into a final total row. This table
        /// has nine columns, and the total row must span the same number.
        /// </summary>
        public string GenerateBarangGadaianHtml(List<GadaiWithDetails> daftar)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN BARANG GADAIAN"));
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>No. Bon</th><th>Nasabah</th><th>Telepon</th><th>Barang</th><th>Pinjaman (Rp)</th><th>Tgl Gadai</th><th>Jatuh Tempo</th><th>Status</th></tr>");
            int no = 0; long totalPinjaman = 0;
            foreach (var g in daftar)
            {
                no++; totalPinjaman += g.JumlahPinjaman;
                sb.Append($"<tr><td>{no}</td><td>{Esc(g.NomorBon)}</td><td>{Esc(g.NasabahNama)}</td><td>{Esc(g.NasabahTelepon)}</td><td>{Esc(g.BarangNama)}</td><td style='text-align:right'>Rp {g.JumlahPinjaman:N0}</td><td>{g.TglGadaiDisplay}</td><td>{g.TglJatuhTempoDisplay}</td><td>{g.StatusDisplay}</td></tr>");
            }
            // colspan 5 covers No through Barang, so the sum sits under Pinjaman, and colspan 3
            // fills the last three; 5 + 1 + 3 matches the nine header cells.
            sb.Append($"<tr class='total-row'><td colspan='5' style='text-align:right'>TOTAL</td><td style='text-align:right'>Rp {totalPinjaman:N0}</td><td colspan='3'></td></tr>");
            sb.Append("</table>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Same layout as the pawned-goods list, but with ten columns (Kategori and Bunga added,
        /// Status dropped) and a count line after the table.
        /// </summary>
        public string GenerateGadaiAktifHtml(List<GadaiWithDetails> daftar)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN GADAI AKTIF"));
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>No. Bon</th><th>Nasabah</th><th>Telepon</th><th>Barang</th><th>Kategori</th><th>Pinjaman (Rp)</th><th>Bunga</th><th>Tgl Gadai</th><th>Jatuh Tempo</th></tr>");
            int no = 0; long totalPinjaman = 0;
            foreach (var g in daftar)
            {
                no++; totalPinjaman += g.JumlahPinjaman;
                // Bunga is stored as a percent per day (as HitungBungaService reads it) and shown
                // with two decimals like the nota, so 0.1 prints as "0.10%".
                sb.Append($"<tr><td>{no}</td><td>{Esc(g.NomorBon)}</td><td>{Esc(g.NasabahNama)}</td><td>{Esc(g.NasabahTelepon)}</td><td>{Esc(g.BarangNama)}</td><td>{Esc(g.BarangKategori)}</td><td style='text-align:right'>Rp {g.JumlahPinjaman:N0}</td><td style='text-align:right'>{g.Bunga:F2}%</td><td>{g.TglGadaiDisplay}</td><td>{g.TglJatuhTempoDisplay}</td></tr>");
            }
            // 6 + 1 + 3 spans the ten header columns, putting the sum under Pinjaman.
            sb.Append($"<tr class='total-row'><td colspan='6' style='text-align:right'>TOTAL</td><td style='text-align:right'>Rp {totalPinjaman:N0}</td><td colspan='3'></td></tr>");
            sb.Append("</table>");
            sb.Append($"<div class='subtitle'>Total Gadai Aktif: {daftar.Count} data</div>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Customer list. A customer without an address record gets empty street and city cells
        /// instead of failing on the null.
        /// </summary>
        public string GenerateNasabahHtml(List<Nasabah> daftar)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN DAFTAR NASABAH"));
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>Nama</th><th>NIK</th><th>Telepon</th><th>Alamat</th><th>Kota</th></tr>");
            int no = 0;
            foreach (var n in daftar)
            {
                no++;
                var al = n.Alamat?.Jalan ?? "";
                sb.Append($"<tr><td>{no}</td><td>{Esc(n.Nama)}</td><td>{Esc(n.Nik)}</td><td>{Esc(n.NoTelepon)}</td><td>{Esc(al)}</td><td>{Esc(n.Alamat?.Kota ?? "")}</td></tr>");
            }
            // A single cell spans all six columns to show the count, so the table keeps its grid.
            sb.Append($"<tr class='total-row'><td colspan='6' style='text-align:right'>Total Nasabah: {daftar.Count}</td></tr>");
            sb.Append("</table>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Active-loan list. The interest rate is printed with one decimal (2.5 shows as 2.5%),
        /// unlike the two decimals used for pawn Bunga. The total row spans 4 + 1 + 5 = 10 columns.
        /// </summary>
        public string GeneratePinjamanAktifHtml(List<PinjamanWithDetails> daftar)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN PINJAMAN AKTIF"));
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>No. Pinjaman</th><th>Nasabah</th><th>Barang</th><th>Pinjaman (Rp)</th><th>Bunga (%)</th><th>Periode</th><th>Metode</th><th>Jatuh Tempo</th><th>Status</th></tr>");
            int no = 0; long total = 0;
            foreach (var p in daftar)
            {
                no++; total += p.JumlahPinjaman;
                sb.Append($"<tr><td>{no}</td><td>{Esc(p.NomorPinjaman)}</td><td>{Esc(p.NasabahNama)}</td><td>{Esc(p.BarangNama)}</td><td style='text-align:right'>Rp {p.JumlahPinjaman:N0}</td><td style='text-align:right'>{p.BungaPersen:N1}%</td><td>{Esc(p.PeriodeStr)}</td><td>{Esc(p.MetodeStr)}</td><td>{p.TglJatuhTempoDisplay}</td><td>{p.StatusDisplay}</td></tr>");
            }
            sb.Append($"<tr class='total-row'><td colspan='4' style='text-align:right'>TOTAL</td><td style='text-align:right'>Rp {total:N0}</td><td colspan='5'></td></tr>");
            sb.Append("</table>");
            sb.Append($"<div class='subtitle'>Total Pinjaman Aktif: {daftar.Count} data</div>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Due-date report. The period line shows today's local date, not a date passed in, and
        /// each row gets a days-left figure measured against the moment of rendering.
        /// </summary>
        public string GenerateJatuhTempoHtml(List<GadaiWithDetails> daftar)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN JATUH TEMPO"));
            sb.Append("<div class='subtitle'>Periode: " + DateTime.Now.ToString("dd MMMM yyyy") + "</div>");
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>No. Bon</th><th>Nasabah</th><th>Telepon</th><th>Barang</th><th>Pinjaman (Rp)</th><th>Bunga</th><th>Tgl Gadai</th><th>Jatuh Tempo</th><th>Sisa Hari</th></tr>");
            int no = 0; long total = 0;
            foreach (var g in daftar)
            {
                no++; total += g.JumlahPinjaman;
                // Days left is (due time minus now) in milliseconds divided by 86,400,000 per day.
                // Integer division truncates toward zero, so 36 hours ahead gives 1, 36 hours
                // overdue gives -1, and anything under a day either way gives 0.
                var sisaHari = (int)((g.TglJatuhTempo - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 86400000);
                sb.Append($"<tr><td>{no}</td><td>{Esc(g.NomorBon)}</td><td>{Esc(g.NasabahNama)}</td><td>{Esc(g.NasabahTelepon)}</td><td>{Esc(g.BarangNama)}</td><td style='text-align:right'>Rp {g.JumlahPinjaman:N0}</td><td style='text-align:right'>{g.Bunga:F2}%</td><td>{g.TglGadaiDisplay}</td><td>{g.TglJatuhTempoDisplay}</td><td style='text-align:right'>{sisaHari}</td></tr>");
            }
            // 5 + 1 + 4 spans the ten header columns, with the sum under Pinjaman.
            sb.Append($"<tr class='total-row'><td colspan='5' style='text-align:right'>TOTAL</td><td style='text-align:right'>Rp {total:N0}</td><td colspan='4'></td></tr>");
            sb.Append("</table>");
            sb.Append($"<div class='subtitle'>Total Jatuh Tempo: {daftar.Count} data</div>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Monthly transaction report. Slot 0 of the month-name table is a placeholder, so month
        /// numbers index it directly: 3 gives Maret. A month above 12 or below 0 throws
        /// IndexOutOfRangeException.
        /// </summary>
        public string GenerateBulananHtml(List<Transaksi> transaksi, List<RingkasanTransaksi> ringkasan, int month, int year)
        {
            string[] bulan = { "", "Januari", "Februari", "Maret", "April", "Mei", "Juni", "Juli", "Agustus", "September", "Oktober", "November", "Desember" };
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN TRANSAKSI BULANAN"));
            sb.Append("<div class='subtitle'>Periode: " + bulan[month] + " " + year + "</div>");
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>Jenis</th><th>Keterangan</th><th>Jumlah (Rp)</th><th>Tanggal</th></tr>");
            int no = 0;
            foreach (var t in transaksi)
            {
                no++;
                // Unlike the daily report, the time of day is included, since one table spans a
                // whole month.
                var tgl = DateTimeOffset.FromUnixTimeMilliseconds(t.CreatedAt).LocalDateTime.ToString("dd/MM/yyyy HH:mm");
                sb.Append($"<tr><td>{no}</td><td>{Esc(t.Jenis.ToString())}</td><td>{Esc(t.Keterangan)}</td><td style='text-align:right'>Rp {t.Jumlah:N0}</td><td>{tgl}</td></tr>");
            }
            sb.Append("</table>");
            if (ringkasan.Count > 0)
            {
                sb.Append("<div class='title' style='font-size:10pt'>Ringkasan</div>");
                sb.Append("<table>");
                sb.Append("<tr><th>Jenis</th><th>Total (Rp)</th><th>Jumlah Transaksi</th></tr>");
                foreach (var r in ringkasan)
                    sb.Append($"<tr><td>{Esc(r.Jenis.ToString())}</td><td style='text-align:right'>Rp {r.Total:N0}</td><td style='text-align:right'>{r.Count}</td></tr>");
                sb.Append("</table>");
            }
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Billing report. The date line is the caller's preformatted string and is inserted
        /// without escaping. Four running totals are kept, one per money column.
        /// </summary>
        public string GenerateTagihanPinjamanHtml(List<TagihanPinjamanItem> daftar, string tglDisplay)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN TAGIHAN PINJAMAN"));
            sb.Append("<div class='subtitle'>Per Tanggal: " + tglDisplay + "</div>");
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>No. Pinjaman</th><th>Nasabah</th><th>Pokok (Rp)</th><th>Bunga (Rp)</th><th>Denda (Rp)</th><th>Jumlah (Rp)</th><th>Terlambat</th></tr>");
            int no = 0; long totalPokok = 0, totalBunga = 0, totalDenda = 0, totalJumlah = 0;
            foreach (var t in daftar)
            {
                // Each item adds its principal, interest, penalty and total to the running sums;
                // TerlambatPeriode is shown as a count of missed periods, such as 2x.
                no++; totalPokok += t.Pokok; totalBunga += t.Bunga; totalDenda += t.Denda; totalJumlah += t.Jumlah;
                sb.Append($"<tr><td>{no}</td><td>{Esc(t.NomorPinjaman)}</td><td>{Esc(t.Nasabah)}</td><td style='text-align:right'>Rp {t.Pokok:N0}</td><td style='text-align:right'>Rp {t.Bunga:N0}</td><td style='text-align:right'>Rp {t.Denda:N0}</td><td style='text-align:right'>Rp {t.Jumlah:N0}</td><td style='text-align:right'>{t.TerlambatPeriode}x</td></tr>");
            }
            // The last cell shows how many items were listed instead of a sum of late periods; 3 +
            // 1 + 1 + 1 + 1 + 1 makes the eight columns.
            sb.Append($"<tr class='total-row'><td colspan='3' style='text-align:right'>TOTAL</td><td style='text-align:right'>Rp {totalPokok:N0}</td><td style='text-align:right'>Rp {totalBunga:N0}</td><td style='text-align:right'>Rp {totalDenda:N0}</td><td style='text-align:right'>Rp {totalJumlah:N0}</td><td style='text-align:right'>{daftar.Count} data</td></tr>");
            sb.Append("</table>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Profit and loss report. The three summary figures and StatusLaba are printed exactly as
        /// the caller computed them; they are not re-added from the item rows, so the two can
        /// differ if the caller's summary does.
        /// </summary>
        public string GenerateLabaRugiHtml(List<LabaRugiItem> items, LabaRugiSummary summary, string periode)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN LABA / RUGI"));
            sb.Append("<div class='subtitle'>Periode: " + periode + "</div>");
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>Kategori</th><th>Uraian</th><th>Jumlah (Rp)</th></tr>");
            int no = 0;
            foreach (var r in items)
            {
                no++;
                sb.Append($"<tr><td>{no}</td><td>{Esc(r.Kategori)}</td><td>{Esc(r.Uraian)}</td><td style='text-align:right'>Rp {r.Jumlah:N0}</td></tr>");
            }
            sb.Append("</table>");
            // The summary is a separate two-column table placed under the item list, with a small
            // gap set by margin-top.
            sb.Append("<table style='margin-top:6px'>");
            sb.Append($"<tr><td style='text-align:right;font-weight:bold'>Total Pendapatan</td><td style='text-align:right'>Rp {summary.TotalPendapatan:N0}</td></tr>");
            sb.Append($"<tr><td style='text-align:right;font-weight:bold'>Total Beban</td><td style='text-align:right'>Rp {summary.TotalBeban:N0}</td></tr>");
            sb.Append($"<tr class='total-row'><td style='text-align:right;font-size:10pt'>LABA BERSIH ({summary.StatusLaba})</td><td style='text-align:right;font-size:10pt'>Rp {summary.LabaBersih:N0}</td></tr>");
            sb.Append("</table>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Cash-flow report. Tgl arrives as text and is escaped like the other strings, and the
        /// totals and closing balance come from the caller's summary rather than the rows.
        /// </summary>
        public string GenerateArusKasHtml(List<ArusKasItem> items, ArusKasSummary summary, string periode)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN ARUS KAS"));
            sb.Append("<div class='subtitle'>Periode: " + periode + "</div>");
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>Kategori</th><th>Uraian</th><th>Jumlah (Rp)</th><th>Tanggal</th></tr>");
            int no = 0;
            foreach (var r in items)
            {
                no++;
                sb.Append($"<tr><td>{no}</td><td>{Esc(r.Kategori)}</td><td>{Esc(r.Uraian)}</td><td style='text-align:right'>Rp {r.Jumlah:N0}</td><td>{Esc(r.Tgl)}</td></tr>");
            }
            sb.Append("</table>");
            sb.Append("<table style='margin-top:6px'>");
            sb.Append($"<tr><td style='text-align:right;font-weight:bold'>Total Penerimaan</td><td style='text-align:right'>Rp {summary.TotalPenerimaan:N0}</td></tr>");
            sb.Append($"<tr><td style='text-align:right;font-weight:bold'>Total Pengeluaran</td><td style='text-align:right'>Rp {summary.TotalPengeluaran:N0}</td></tr>");
            sb.Append($"<tr class='total-row'><td style='text-align:right;font-size:10pt'>Saldo Akhir</td><td style='text-align:right;font-size:10pt'>Rp {summary.SaldoAkhir:N0}</td></tr>");
            sb.Append("</table>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Customer history. The pawn and loan sections each appear only when their list has
        /// entries, and a notice line replaces both when neither does. The subtitle repeats the
        /// print time next to the customer's name.
        /// </summary>
        public string GeneratePerNasabahHtml(string namaNasabah, List<GadaiWithDetails> gadai, List<PinjamanWithDetails> pinjaman)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("RIWAYAT NASABAH"));
            sb.Append("<div class='subtitle'>Nasabah: " + Esc(namaNasabah) + " | Tgl Cetak: " + DateTime.Now.ToString("dd/MM/yyyy HH:mm") + "</div>");

            if (gadai.Count > 0)
            {
                sb.Append("<div class='title'>Data Gadai</div>");
                sb.Append("<table>");
                sb.Append("<tr><th>No</th><th>No. Bon</th><th>Barang</th><th>Pinjaman (Rp)</th><th>Bunga</th><th>Status</th><th>Tgl Gadai</th><th>Jatuh Tempo</th></tr>");
                int no = 0;
                foreach (var g in gadai)
                {
                    no++;
                    // Here StatusDisplay is escaped, while the list reports insert it as is.
                    sb.Append($"<tr><td>{no}</td><td>{Esc(g.NomorBon)}</td><td>{Esc(g.BarangNama)}</td><td style='text-align:right'>Rp {g.JumlahPinjaman:N0}</td><td style='text-align:right'>{g.Bunga:F2}%</td><td>{Esc(g.StatusDisplay)}</td><td>{g.TglGadaiDisplay}</td><td>{g.TglJatuhTempoDisplay}</td></tr>");
                }
                sb.Append("</table>");
            }

            if (pinjaman.Count > 0)
            {
                sb.Append("<div class='title'>Data Pinjaman</div>");
                sb.Append("<table>");
                sb.Append("<tr><th>No</th><th>No. Pinjaman</th><th>Barang</th><th>Pinjaman (Rp)</th><th>Bunga</th><th>Status</th><th>Tgl Pinjaman</th></tr>");
                int no = 0;
                foreach (var p in pinjaman)
                {
                    no++;
                    // Loans list their start date, where the pawn section above shows both pawn
                    // and due dates.
                    sb.Append($"<tr><td>{no}</td><td>{Esc(p.NomorPinjaman)}</td><td>{Esc(p.BarangNama)}</td><td style='text-align:right'>Rp {p.JumlahPinjaman:N0}</td><td style='text-align:right'>{p.BungaPersen:N1}%</td><td>{Esc(p.StatusDisplay)}</td><td>{p.TglPinjamanDisplay}</td></tr>");
                }
                sb.Append("</table>");
            }

            if (gadai.Count == 0 && pinjaman.Count == 0)
                sb.Append("<div class='subtitle'>Nasabah ini belum memiliki data transaksi.</div>");

            sb.Append(A4Footer());
            return sb.ToString();
        }
        /// <summary>
        /// Auction report, with running totals of auction price and admin fee. The total row spans
        /// 5 + 1 + 1 + 2 = 9 columns to match the header.
        /// </summary>
        public string GenerateLelangHtml(List<LelangWithDetails> daftar)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN LELANG"));
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>No. Lelang</th><th>No. Bon</th><th>Nasabah</th><th>Barang</th><th>Harga Lelang (Rp)</th><th>Biaya Admin</th><th>Status</th><th>Tgl Lelang</th></tr>");
            int no = 0; long totalLelang = 0; long totalAdmin = 0;
            foreach (var l in daftar)
            {
                no++; totalLelang += l.HargaLelang; totalAdmin += l.BiayaAdmin;
                sb.Append($"<tr><td>{no}</td><td>{Esc(l.NoLelang)}</td><td>{Esc(l.NomorBon)}</td><td>{Esc(l.NasabahNama)}</td><td>{Esc(l.BarangNama)}</td><td style='text-align:right'>Rp {l.HargaLelang:N0}</td><td style='text-align:right'>Rp {l.BiayaAdmin:N0}</td><td>{Esc(l.StatusDisplay)}</td><td>{l.TglLelangDisplay}</td></tr>");
            }
            sb.Append($"<tr class='total-row'><td colspan='5' style='text-align:right'>TOTAL</td><td style='text-align:right'>Rp {totalLelang:N0}</td><td style='text-align:right'>Rp {totalAdmin:N0}</td><td colspan='2'></td></tr>");
            sb.Append("</table>");
            sb.Append($"<div class='subtitle'>Total Lelang: {daftar.Count} data</div>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Extension report. No money is summed here; the total row puts the item count in the
        /// Pinjaman column, and 4 + 1 + 2 spans the seven header columns.
        /// </summary>
        public string GeneratePerpanjanganHtml(List<PerpanjanganItem> daftar)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("LAPORAN PERPANJANGAN"));
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>No. Bon</th><th>Nasabah</th><th>Perpanjangan Ke-</th><th>Pinjaman (Rp)</th><th>Tgl Perpanjangan</th><th>Jatuh Tempo Baru</th></tr>");
            int no = 0;
            foreach (var p in daftar)
            {
                no++;
                // PerpanjanganKe is shown with an x suffix, so the third extension reads 3x.
                sb.Append($"<tr><td>{no}</td><td>{Esc(p.NomorBon)}</td><td>{Esc(p.NasabahNama)}</td><td style='text-align:right'>{p.PerpanjanganKe}x</td><td style='text-align:right'>Rp {p.JumlahPinjaman:N0}</td><td>{p.TglDisplay}</td><td>{p.JatuhTempoDisplay}</td></tr>");
            }
            sb.Append($"<tr class='total-row'><td colspan='4' style='text-align:right'>TOTAL</td><td style='text-align:right'>{daftar.Count} data</td><td colspan='2'></td></tr>");
            sb.Append("</table>");
            sb.Append($"<div class='subtitle'>Total Perpanjangan: {daftar.Count} data</div>");
            sb.Append(A4Footer());
            return sb.ToString();
        }

        /// <summary>
        /// Interest and penalty recap. The grand totals are passed in by the caller, not summed
        /// from the rows, and the last cell adds them together: 300,000 interest plus 45,000
        /// penalty gives 345,000.
        /// </summary>
        public string GenerateRekapBungaDendaHtml(List<RekapBungaDendaItem> daftar, long grandTotalBunga, long grandTotalDenda)
        {
            var sb = new StringBuilder();
            sb.Append(A4Header("REKAP BUNGA & DENDA"));
            sb.Append("<table>");
            sb.Append("<tr><th>No</th><th>Periode</th><th>Total Bunga (Rp)</th><th>Total Denda (Rp)</th><th>Grand Total (Rp)</th></tr>");
            int no = 0;
            foreach (var r in daftar)
            {
                no++;
                sb.Append($"<tr><td>{no}</td><td>{Esc(r.Periode)}</td><td style='text-align:right'>Rp {r.TotalBunga:N0}</td><td style='text-align:right'>Rp {r.TotalDenda:N0}</td><td style='text-align:right'>Rp {r.GrandTotal:N0}</td></tr>");
            }
            // 2 + 1 + 1 + 1 spans the five header columns, so each grand total sits under its
            // matching column.
            sb.Append($"<tr class='total-row'><td colspan='2' style='text-align:right'>GRAND TOTAL</td><td style='text-align:right'>Rp {grandTotalBunga:N0}</td><td style='text-align:right'>Rp {grandTotalDenda:N0}</td><td style='text-align:right'>Rp {grandTotalBunga + grandTotalDenda:N0}</td></tr>");
            sb.Append("</table>");
            sb.Append(A4Footer());
            return sb.ToString();
        }
    }
}
