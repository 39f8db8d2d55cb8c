/*
 * Builds printable A4-landscape HTML reports of active pawns (gadai) and active loans (pinjaman),
 * either one kind alone or both in a single document. Each report method starts with BuildHead,
 * which writes the shared styles and the business header. It then appends table rows while adding
 * up running totals, writes a summary table, and ends with BuildTail, which closes body and html.
 * Row figures come from DAO queries made per record. Overdue penalties and day counts are worked
 * out here from the current clock, so two calls can give different figures. The combined report
 * repeats the pawn and loan rules of the single reports, so a formula change must be made in both
 * places.
 */
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Services;

/// <summary>
/// Holds only the injected DAOs and keeps no cached state, so each Generate call reads everything
/// again.
/// </summary>
public class LaporanGadaiPinjamanService(
    DataUsahaDao usahaDao,
    GadaiDao gadaiDao,
    PinjamanDao pinjamanDao,
    PembayaranDao pembayaranDao,
    PinjamanTransaksiDao transaksiDao,
    NasabahDao nasabahDao,
    AngsuranDao angsuranDao,
    BarangDao barangDao,
    SettingDao settingDao)
{
    /// <summary>
    /// Escapes the four HTML-special characters, ampersand first so the ampersands it inserts for
    /// the other three are not escaped a second time; null gives an empty string. Text values taken
    /// from the data pass through it before they go into markup.
    /// </summary>
    private static string Esc(string? s) => s?.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;") ?? "";
    /// <summary>
    /// Whole-number amount with the current culture's group separator, no decimals and no currency
    /// sign; 1500000 shows as 1,500,000 under an English culture. Negative values keep their minus
    /// sign.
    /// </summary>
    private static string Rp(long v) => $"{v:N0}";
    /// <summary>
    /// Turns an epoch-millisecond timestamp into a local two-digit day-month-year date. Zero or
    /// negative counts as no date and shows a dash instead of a date near the Unix epoch.
    /// </summary>
    private static string Tgl(long ms) => ms <= 0 ? "-" : DateTimeOffset.FromUnixTimeMilliseconds(ms).LocalDateTime.ToString("dd-MM-yy");

    /// <summary>
    /// Starts every report by writing the full stylesheet, the opening body, the business header,
    /// the escaped title and the print time. The returned builder is still open inside body, so the
    /// caller appends its tables and must finish with BuildTail.
    /// </summary>
    private System.Text.StringBuilder BuildHead(string title)
    {
        var sb = new System.Text.StringBuilder();
        sb.Append("<html><head><style>");
        // These page rules apply when the HTML is printed; the wide tables that follow depend on
        // the landscape width and the very small font sizes set below.
        sb.Append("@page { size: A4 landscape; margin: 3mm; }");
        sb.Append("body { font-family: 'Segoe UI', Arial, sans-serif; font-size: 6pt; margin: 0; padding: 0; color: #222; }");
        sb.Append(".header { text-align: center; margin-bottom: 8px; padding-bottom: 4px; border-bottom: 2px solid #1a237e; }");
        sb.Append(".header h1 { font-size: 10pt; margin: 0; color: #1a237e; }");
        sb.Append(".header .info { font-size: 5.5pt; color: #555; margin-top: 2px; }");
        sb.Append(".title { font-size: 9pt; font-weight: bold; margin: 6px 0 3px 0; color: #333; }");
        sb.Append(".subtitle { font-size: 6pt; color: #777; margin-bottom: 3px; }");
        sb.Append("table { width: 100%; border-collapse: collapse; margin-bottom: 2px; }");
        sb.Append("th, td { border: 1px solid #bbb; padding: 1.5px 2px; text-align: left; }");
        sb.Append("th { background: #e8eaf6; font-size: 5.5pt; font-weight: bold; color: #1a237e; text-align: center; vertical-align: middle; }");
        sb.Append("td { font-size: 6pt; }");
        sb.Append("tr:nth-child(even) { background: #f9f9f9; }");
        sb.Append(".section-header td { background: #e8eaf6; color: #1a237e; font-weight: bold; font-size: 7pt; padding: 3px; }");
        sb.Append(".total-row { font-weight: bold; background: #e8eaf6; }");
        sb.Append(".grand-total td { color: #222; font-weight: bold; font-size: 6.5pt; }");
        sb.Append(".right { text-align: right; }");
        sb.Append(".center { text-align: center; }");
        sb.Append(".alamat { font-size: 5pt; color: #777; }");
        sb.Append(".telp { font-size: 5pt; color: #555; }");
        sb.Append(".sub-detail { font-size: 5.5pt; color: #555; }");
        sb.Append(".footer { margin-top: 6px; padding-top: 3px; border-top: 1px solid #ccc; font-size: 5.5pt; color: #888; text-align: center; }");
        // Asks the browser to print background colours as shown on screen, so the header and total
        // shading keep their colour on paper.
        sb.Append("@media print { body { -webkit-print-color-adjust: exact; print-color-adjust: exact; } }");
        sb.Append("</style></head><body>");

        // The business record may be missing; then the heading falls back to LANLANEX and the
        // address line is left out entirely.
        var usaha = usahaDao.Get();
        sb.Append("<div class='header'>");
        sb.Append("<h1>" + Esc(usaha?.NamaUsaha ?? "LANLANEX") + "</h1>");
        // Commas are removed from the phone text before it is escaped; this whole line is written
        // only when usaha is present.
        if (usaha != null) sb.Append("<div class='info'>" + Esc(usaha.Alamat) + " | Telp: " + Esc(usaha.Telepon.Replace(",", "")) + " | " + Esc(usaha.Kota) + "</div>");
        sb.Append("</div>");
        sb.Append("<div class='title'>" + Esc(title) + "</div>");
        // Print time comes from the local clock, in the same two-digit-year style as Tgl plus
        // hours and minutes.
        sb.Append("<div class='subtitle'>Tgl Cetak: " + DateTime.Now.ToString("dd-MM-yy HH:mm") + "</div>");
        return sb;
    }

    /// <summary>
    /// Closes what BuildHead opened and must be the last thing appended; the footer year comes from
    /// the local clock.
    /// </summary>
    private static void BuildTail(System.Text.StringBuilder sb)
    {
        sb.Append("<div class='footer'>Dicetak dari Sistem Informasi Lanlanex &copy; " + DateTime.Now.Year + "</div>");
        // This second style block comes after the content and uses !important to reset html and
        // body sizing, spacing and background, which overrides the non-important rules in the head
        // stylesheet.
        sb.Append("<style>html,body{width:auto!important;min-height:auto!important;margin:0!important;padding:0!important;background:white!important}body{width:100%!important;min-height:100vh!important}</style>");
        sb.Append("</body></html>");
    }

    /// <summary>
    /// Writes the small summary under a single report: loan, paid and remaining amounts as
    /// principal versus total, then the arrears breakdown. The caller decides what each argument
    /// means; the pawn report passes its whole remaining obligation as arrears principal and zero
    /// as arrears interest. Interest and penalty print a plain 0 when they are not positive, while
    /// the other figures always go through Rp.
    /// </summary>
    private static void AppendGrandTotal(System.Text.StringBuilder sb,
        long pokokPinjaman, long brutoPinjaman,
        long bayarPokok, long bayarBruto,
        long sisaPokok, long sisaBruto,
        long pokokTunggakan, long bungaTunggakan, long dendaTunggakan, long totalTunggakan,
        string label)
    {
        // A narrow table at 35% width; the four arrears lines merge the Pokok and Total columns
        // with colspan because each arrears item has a single amount.
        sb.Append("<table style='margin-top:2px;width:35%;'>");
        sb.Append("<tr style='background:#e8eaf6;color:#1a237e;font-weight:bold;'><td style='text-align:left;width:35%;'>RINGKASAN</td><td style='text-align:right;width:30%;'>Pokok</td><td style='text-align:right;width:35%;'>Total</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Total Pinjaman</td><td style='text-align:right;'>" + Rp(pokokPinjaman) + "</td><td style='text-align:right;'>" + Rp(brutoPinjaman) + "</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Total Bayar</td><td style='text-align:right;'>" + Rp(bayarPokok) + "</td><td style='text-align:right;'>" + Rp(bayarBruto) + "</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Sisa</td><td style='text-align:right;'>" + Rp(sisaPokok) + "</td><td style='text-align:right;'>" + Rp(sisaBruto) + "</td></tr>");
        sb.Append("<tr style='background:#e8eaf6;color:#1a237e;font-weight:bold;'><td style='text-align:left;' colspan='3'>TUNGGAKAN</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Pokok</td><td style='text-align:right;' colspan='2'>" + Rp(pokokTunggakan) + "</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Bunga</td><td style='text-align:right;' colspan='2'>" + (bungaTunggakan > 0 ? Rp(bungaTunggakan) : "0") + "</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Denda</td><td style='text-align:right;' colspan='2'>" + (dendaTunggakan > 0 ? Rp(dendaTunggakan) : "0") + "</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Total</td><td style='text-align:right;' colspan='2'>" + Rp(totalTunggakan) + "</td></tr>");
        sb.Append("</table>");
    }

    /// <summary>
    /// Lists each active pawn with its loan terms, payments and current obligation, then a totals
    /// row and the summary. Penalty and days-left figures depend on the moment of the call.
    /// </summary>
    public string GenerateGadaiHtml()
    {
        var sb = BuildHead("LAPORAN GADAI AKTIF");
        // Rows appear in the order GetAktifWithDetails returns them; nothing is sorted here.
        var list = gadaiDao.GetAktifWithDetails();
        int no = 0;
        // These running totals feed both the TOTAL row and AppendGrandTotal; totBayarPokok appears
        // only in the summary.
        long totPokok = 0, totBruto = 0, totBayar = 0, totSisa = 0, totDenda = 0, totBunga = 0, totAdmProv = 0, totBayarPokok = 0;
        // A single UTC epoch-millisecond value is taken before the loop, so every row counts days
        // against the same instant.
        long nowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        sb.Append("<table>");
        sb.Append("<tr>");
        sb.Append("<th>#</th><th width='18%'>NASABAH</th><th width='9%'>JAMINAN</th><th width='7%'>TANGGAL</th>");
        sb.Append("<th colspan='4'>PINJAMAN</th><th colspan='3'>PEMBAYARAN</th>");
        sb.Append("<th colspan='4'>KEWAJIBAN / TUNGGAKAN</th>");
        sb.Append("</tr>");
        sb.Append("<tr>");
        sb.Append("<th colspan='4'></th>");
        sb.Append("<th>Jumlah</th><th>Bunga</th><th>Adm+Prov</th><th>Total</th>");
        sb.Append("<th>Dibayar</th><th>Kali</th><th>Tanggal</th>");
        sb.Append("<th>Sisa</th><th>Denda</th><th>Total</th><th>Sisa Hari</th>");
        sb.Append("</tr>");

        foreach (var g in list)
        {
            no++;
            // One customer lookup and one payment query per pawn; a missing customer only leaves
            // the address blank.
            var n = nasabahDao.GetById(g.IdNasabah);
            var bayars = pembayaranDao.GetByGadai(g.Id);
            long dibayar = bayars.Sum(p => p.JumlahBayar);
            // Payment amount minus its penalty part, taken as the share that went toward the
            // obligation itself; it feeds only the summary's principal paid figure.
            long pokokDibayar = bayars.Sum(p => p.JumlahBayar - p.Denda);
            int kali = bayars.Count;
            // Latest payment date, or 0 when there are no payments, which later prints as a dash.
            long tglTerakhir = bayars.Count > 0 ? bayars.Max(p => p.TglBayar) : 0;
            long dendaTunggakan = 0;
            // Whole days past the due date, truncated: 86,400,000 ms is one day, so being 47 hours
            // late counts as 1 day. Any time before the due date gives a negative or zero value,
            // which is clamped to 0.
            int sisaHariTempo = Math.Max(0, (int)((nowMs - g.TglJatuhTempo) / 86400000));
            // A penalty is charged only when the pawn is overdue and has a positive daily rate.
            if (sisaHariTempo > 0 && g.DendaPerHari > 0)
            {
                // Grace days come from settings, read for each overdue row, with 3 passed as the
                // fallback.
                int gracePeriod = settingDao.GetInt("grace_period_hari_gadai", 3);
                int hariDendaNet = Math.Max(0, sisaHariTempo - gracePeriod);
                // Penalty is the loan amount times the daily percentage over 100 times the
                // chargeable days, truncated to a whole amount by the long cast. With 3 grace
                // days, 5 days late charges 2 days and 3 days late charges nothing.
                if (hariDendaNet > 0) dendaTunggakan = (long)(g.JumlahPinjaman * (g.DendaPerHari / 100) * hariDendaNet);
            }
            // Amount due now is the remaining obligation plus the computed penalty; the last sum
            // column of the TOTAL row equals the sum of these.
            long totalTagihan = g.SisaKewajiban + dendaTunggakan;
            // Whole days until the due date, truncated and clamped to 0 once the date has passed.
            // A due date 20 hours away gives 0 here and also 0 days overdue, so the row shows 0
            // hr.
            int sisaHariJangka = Math.Max(0, (int)((g.TglJatuhTempo - nowMs) / 86400000));
            totPokok += g.JumlahPinjaman; totBruto += g.TotalKewajiban; totBayar += dibayar; totSisa += g.SisaKewajiban; totDenda += dendaTunggakan;
            totBunga += g.BungaNominal; totAdmProv += g.BiayaAdmin + g.BiayaProvisi; totBayarPokok += pokokDibayar;
            string alamat = n?.Alamat?.Jalan ?? "";
            string kota = n?.Alamat?.Kota ?? "";
            // The phone comes from the pawn record itself, while the address comes from the
            // customer record.
            string telp = !string.IsNullOrEmpty(g.NasabahTelepon) ? g.NasabahTelepon : "";
            string taksir = g.BarangHargaTaksir > 0 ? "Taksir: " + Rp(g.BarangHargaTaksir) : "";
            sb.Append("<tr>");
            sb.Append("<td class='center'>" + no + "</td>");
            // Number, name, address and phone are stacked in one cell; the city and the phone are
            // added only when non-empty, so no stray comma or label appears.
            sb.Append("<td><strong>#" + Esc(g.NomorBon) + " - " + Esc(g.NasabahNama) + "</strong><br><span class='alamat'>" + Esc(alamat) + (!string.IsNullOrEmpty(kota) ? ", " + Esc(kota) : "") + "</span>" + (!string.IsNullOrEmpty(telp) ? "<br><span class='telp'>Telp: " + Esc(telp) + "</span>" : "") + "</td>");
            sb.Append("<td>" + Esc(g.BarangNama) + (!string.IsNullOrEmpty(taksir) ? "<br><span class='sub-detail'>" + taksir + "</span>" : "") + "</td>");
            sb.Append("<td>" + Tgl(g.TglGadai) + "<br><span class='sub-detail'>" + Esc(g.JangkaWaktuDisplay) + "</span><br><span class='sub-detail'>" + Tgl(g.TglJatuhTempo) + "</span></td>");
            sb.Append("<td class='right'>" + Rp(g.JumlahPinjaman) + "</td>");
            // The interest display text is escaped first and then has its Rp prefix removed, so
            // the cell shows bare numbers like the other amount columns.
            sb.Append("<td class='right'>" + Esc(g.BungaDisplayFull).Replace("Rp ", "") + "<br><span class='sub-detail'>Denda: " + g.DendaPerHari.ToString("N1") + "%/hr</span></td>");
            sb.Append("<td class='right'>" + Rp(g.BiayaAdmin + g.BiayaProvisi) + "</td>");
            sb.Append("<td class='right'><strong>" + Rp(g.TotalKewajiban) + "</strong></td>");
            sb.Append("<td class='right'>" + Rp(dibayar) + "</td>");
            sb.Append("<td class='center'>" + kali + "x</td>");
            sb.Append("<td>" + (tglTerakhir > 0 ? Tgl(tglTerakhir) : "-") + "</td>");
            sb.Append("<td class='right'>" + Rp(g.SisaKewajiban) + "</td>");
            sb.Append("<td>" + (dendaTunggakan > 0 ? Rp(dendaTunggakan) : "-") + "</td>");
            sb.Append("<td class='right'><strong>" + Rp(totalTagihan) + "</strong></td>");
            // Shows the remaining term while the pawn is still before its due date, otherwise the
            // days overdue in orange with a minus sign, otherwise 0 hr.
            sb.Append("<td class='right'>" + (sisaHariJangka > 0 ? sisaHariJangka + " hr" : (sisaHariTempo > 0 ? "<span style='color:#e65100;'>-" + sisaHariTempo + " hr</span>" : "0 hr")) + "</td>");
            sb.Append("</tr>");
        }

        sb.Append("<tr class='total-row'>");
        // no has been incremented once per row, so it gives the row count both here and in the
        // closing line.
        sb.Append("<td colspan='4' class='right'>TOTAL (" + no + " data)</td>");
        sb.Append("<td class='right'>" + Rp(totPokok) + "</td>");
        sb.Append("<td class='right'>" + Rp(totBunga) + "</td><td class='right'>" + Rp(totAdmProv) + "</td>");
        sb.Append("<td class='right'>" + Rp(totBruto) + "</td>");
        sb.Append("<td class='right'>" + Rp(totBayar) + "</td>");
        // These empty cells keep the columns aligned under the payment count and payment date,
        // which have no total.
        sb.Append("<td></td><td></td>");
        sb.Append("<td class='right'>" + Rp(totSisa) + "</td>");
        sb.Append("<td class='right'>" + (totDenda > 0 ? Rp(totDenda) : "-") + "</td>");
        sb.Append("<td class='right'>" + Rp(totSisa + totDenda) + "</td>");
        sb.Append("<td></td>");
        sb.Append("</tr>");
        sb.Append("</table>");

        // The remaining total and the arrears total both add penalties to the remaining
        // obligation, and arrears interest is passed as 0.
        AppendGrandTotal(sb, totPokok, totBruto, totBayarPokok, totBayar,
            totSisa, totSisa + totDenda, totSisa, 0, totDenda, totSisa + totDenda, "GRAND TOTAL");

        sb.Append("<div class='subtitle' style='margin-top:6px;'>Total Gadai Aktif: " + no + " data</div>");
        BuildTail(sb);
        return sb.ToString();
    }

    /// <summary>
    /// Lists active loans with scheduled interest, payments, what remains and what is overdue by
    /// installment, then totals and the summary. For each loan it looks up the loan record again,
    /// the customer, the collateral item, the payment transactions and the installment schedule.
    /// </summary>
    public string GeneratePinjamanHtml()
    {
        var sb = BuildHead("LAPORAN PINJAMAN AKTIF");
        // Status is filtered in memory after every loan with its details has been loaded.
        var list = pinjamanDao.GetAllWithDetails().Where(p => p.Status == StatusPinjaman.AKTIF).ToList();
        int no = 0;
        long totPokok = 0, totSisa = 0, totDenda = 0, totBunga = 0;
        long totBayarPokok = 0, totBayarFull = 0, totTungPokok = 0, totTungBunga = 0, totTungBungaPenuh = 0, totKali = 0;

        sb.Append("<table>");
        sb.Append("<tr>");
        sb.Append("<th>#</th><th width='18%'>NASABAH</th><th width='9%'>JAMINAN</th><th width='5%'>TANGGAL</th>");
        sb.Append("<th colspan='3'>PINJAMAN</th><th colspan='1'>PEMBAYARAN</th>");
        sb.Append("<th colspan='2'>SISA</th><th colspan='6'>TUNGGAKAN</th>");
        sb.Append("</tr>");
        sb.Append("<tr>");
        sb.Append("<th colspan='4'></th>");
        sb.Append("<th>Jumlah</th><th>Bunga/Denda</th><th>Total<br>(Pokok+Bunga)</th>");
        sb.Append("<th>Total<br>Kali<br>Tanggal</th>");
        sb.Append("<th>Pokok<br>Bunga</th><th>Total</th>");
        sb.Append("<th>Pokok</th><th>Bunga</th><th>Denda</th><th style='min-width:60px'>Jumlah</th><th>Kali</th><th>Jth Tempo</th>");
        sb.Append("</tr>");

        foreach (var p in list)
        {
            no++;
            var n = nasabahDao.GetById(p.IdNasabah);
            // This separately loaded loan supplies Periode, Metode and DendaPerHari for the
            // penalty; when it is null no penalty is computed and the rate shows as 0.
            var pinj = pinjamanDao.GetById(p.Id);
            var barang = barangDao.GetById(p.IdBarang);
            var trans = transaksiDao.GetByIdPinjaman(p.Id);
            long dibayar = trans.Sum(t => t.JumlahBayar);
            // Principal share of the payments, used only in the summary; dibayar is the full
            // amount paid.
            long pokokDibayar = trans.Sum(t => t.PokokBayar);
            int kali = trans.Count;
            long tglTerakhir = trans.Count > 0 ? trans.Max(t => t.TglBayar) : 0;
            // Highest installment number paid, or 0 when there are no payments. It is used as the
            // count already paid.
            int angKe = trans.Count > 0 ? trans.Max(t => t.AngsuranKe) : 0;
            // Taken inside the loop, once for each loan.
            long nowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

            var angsurans = angsuranDao.GetByIdPinjaman(p.Id);
            // An installment counts as overdue when it is still BELUM, has a due date set (0
            // excludes it) and falls due at or before now. This list drives the arrears principal,
            // interest, count and penalty days.
            var tunggakan = angsurans.Where(a => a.Status == "BELUM" && a.TglJatuhTempo > 0 && a.TglJatuhTempo <= nowMs).ToList();
            long pokokTung = tunggakan.Sum(a => a.JumlahPokok);
            long bungaTung = tunggakan.Sum(a => a.JumlahBunga);
            int angTung = tunggakan.Count;
            // Holds every unpaid installment, overdue or not, earliest due date first; its first
            // entry gives the next due date shown, which may already be past.
            var belumLunas = angsurans.Where(a => a.Status == "BELUM").OrderBy(a => a.TglJatuhTempo).ToList();
            var nextAngsuran = belumLunas.FirstOrDefault();
            // Shows the earliest unpaid due date, or LUNAS when nothing is unpaid.
            string tglJatuhTempo = nextAngsuran is not null ? Tgl(nextAngsuran.TglJatuhTempo) : (belumLunas.Count > 0 ? "Tempo" : "LUNAS");
            // Installments left is the term minus the highest installment number paid, floored at
            // 0; a 12-period loan whose last payment was installment 4 shows 8.
            int sisaAngsuran = Math.Max(0, p.JangkaWaktu - angKe);
            // Interest over the whole schedule, paid and unpaid; it is shown as the loan's
            // interest and added to principal for the Total (Pokok+Bunga) column.
            long bungaSisa = angsurans.Sum(a => a.JumlahBunga);
            // Interest still owed on all unpaid installments; it is shown under the remaining
            // principal and added to it in the SISA total.
            long bungaTungPenuh = belumLunas.Sum(a => a.JumlahBunga);

            long dendaTung = 0;
            // A penalty is computed only when the loan record exists, at least one installment is
            // overdue and the period is not daily, so daily loans never get a penalty here.
            if (pinj is not null && angTung > 0 && pinj.Periode != PeriodePembayaran.HARIAN)
            {
                // Days are counted between local calendar dates, so the time of day plays no part.
                var hariIni = DateTime.Now.Date;
                int totalDiff = 0;
                int firstHariLewat = 0;
                // Walks the overdue installments themselves, in schedule order, so an unpaid
                // installment is counted whatever was paid before or after it.
                for (int i = 0; i < angTung; i++)
                {
                    DateTime tglJt = DateTimeOffset.FromUnixTimeMilliseconds(tunggakan[i].TglJatuhTempo).LocalDateTime.Date;
                    // Days late for this installment, never negative.
                    int hari = Math.Max(0, (int)(hariIni - tglJt).TotalDays);
                    if (i == 0) firstHariLewat = hari;
                    totalDiff += hari;
                }
                // The days of the first entry in the overdue list are taken off the sum, so a loan
                // with a single overdue installment never gets a penalty. Installments 65, 35 and
                // 5 days late, listed in that order, give 105 − 65 = 40 chargeable days.
                int hariDendaNetto = Math.Max(0, totalDiff - firstHariLewat);
                // The penalty base is the remaining principal, floored at 0, for the
                // declining-balance method, and the original loan amount for any other method.
                long dasarDenda = pinj.Metode == MetodeBunga.MENURUN ? Math.Max(p.SisaPokok, 0) : p.JumlahPinjaman;
                // Base times the daily percentage over 100 times the chargeable days, truncated by
                // the long cast; nothing is charged on a zero base or with zero days.
                if (dasarDenda > 0 && hariDendaNetto > 0) dendaTung = (long)(dasarDenda * (pinj.DendaPerHari / 100) * hariDendaNetto);
            }
            // Amount overdue now: overdue principal and interest plus the penalty.
            long totalTungAll = pokokTung + bungaTung + dendaTung;
            totPokok += p.JumlahPinjaman; totSisa += p.SisaPokok;
            totDenda += dendaTung; totBunga += bungaSisa;
            totBayarPokok += pokokDibayar; totBayarFull += dibayar;
            // totKali adds up the remaining installment counts across loans and appears only as a
            // count under the SISA total.
            totTungPokok += pokokTung; totTungBunga += bungaTung; totTungBungaPenuh += bungaTungPenuh; totKali += sisaAngsuran;

            string alamat = n?.Alamat?.Jalan ?? "";
            string kota = n?.Alamat?.Kota ?? "";
            // The phone comes from the customer record, and the appraisal value from the
            // collateral item's NilaiTaksir, which is 0 when the item or its valuation is missing.
            string telp = n?.NoTelepon ?? "";
            long taksir = barang?.NilaiTaksir?.HargaTaksir ?? 0;
            string taksirStr = taksir > 0 ? "Taksir: " + Rp(taksir) : "";
            sb.Append("<tr>");
            sb.Append("<td class='center'>" + no + "</td>");
            sb.Append("<td><strong>#" + Esc(p.NomorPinjaman) + " - " + Esc(p.NasabahNama) + "</strong><br><span class='alamat'>" + Esc(alamat) + (!string.IsNullOrEmpty(kota) ? ", " + Esc(kota) : "") + "</span>" + (!string.IsNullOrEmpty(telp) ? "<br><span class='telp'>Telp: " + Esc(telp) + "</span>" : "") + "</td>");
            sb.Append("<td>" + Esc(p.BarangNama) + (!string.IsNullOrEmpty(taksirStr) ? "<br><span class='sub-detail'>" + taksirStr + "</span>" : "") + "</td>");
            sb.Append("<td>" + Tgl(p.TglPinjaman) + "<br><span class='sub-detail'>" + Esc(p.JangkaWaktuDisplay) + "</span><br><span class='sub-detail'>" + Tgl(p.TglJatuhTempo) + "</span></td>");
            sb.Append("<td class='right'>" + Rp(p.JumlahPinjaman) + "</td>");
            // The interest cell stacks the schedule interest, the rate with its method, the
            // lowercased period and the daily penalty rate; the penalty rate falls back to the
            // text 0 when the loan record is missing.
            sb.Append("<td class='right'><strong>" + Rp(bungaSisa) + "</strong><br>" + p.BungaPersen.ToString("N1") + "% " + Esc(p.MetodeStr) + "<br><span class='sub-detail'>" + Esc(p.PeriodeStr.ToLower()) + "</span><br><span class='sub-detail'>Denda: " + (pinj?.DendaPerHari.ToString("N1") ?? "0") + "%/hr</span></td>");
            sb.Append("<td class='right'><strong>" + Rp(p.JumlahPinjaman + bungaSisa) + "</strong></td>");
            sb.Append("<td class='right'>" + Rp(dibayar) + "<br><span class='sub-detail'>" + kali + "x</span><br><span class='sub-detail'>" + (tglTerakhir > 0 ? Tgl(tglTerakhir) : "-") + "</span></td>");
            // SisaPokok is formatted directly with N0, the same format Rp uses.
            sb.Append("<td class='right'>" + p.SisaPokok.ToString("N0") + "<br><span class='sub-detail'>" + (bungaTungPenuh > 0 ? bungaTungPenuh.ToString("N0") : "0") + "</span></td>");
            sb.Append("<td class='right'><strong>" + Rp(p.SisaPokok + bungaTungPenuh) + "</strong><br><span class='sub-detail'>" + sisaAngsuran + "x angsuran</span></td>");
            sb.Append("<td class='right'>" + Rp(pokokTung) + "</td>");
            sb.Append("<td class='right'>" + (bungaTung > 0 ? Rp(bungaTung) : "-") + "</td>");
            sb.Append("<td class='right'>" + (dendaTung > 0 ? Rp(dendaTung) : "-") + "</td>");
            sb.Append("<td class='right'><strong>" + Rp(totalTungAll) + "</strong></td>");
            sb.Append("<td class='center'>" + angTung + "x</td>");
            // Not escaped, because it is either a date from Tgl or fixed text.
            sb.Append("<td>" + tglJatuhTempo + "</td>");
            sb.Append("</tr>");
        }

        sb.Append("<tr class='total-row'>");
        sb.Append("<td colspan='4' class='right'>TOTAL (" + no + " data)</td>");
        sb.Append("<td class='right'>" + Rp(totPokok) + "</td>");
        sb.Append("<td class='right'>" + Rp(totBunga) + "</td><td class='right'>" + Rp(totPokok + totBunga) + "</td>");
        sb.Append("<td class='right'>" + Rp(totBayarFull) + "</td>");
        sb.Append("<td class='right'>" + totSisa.ToString("N0") + "<br><span class='sub-detail'>" + (totTungBungaPenuh > 0 ? totTungBungaPenuh.ToString("N0") : "0") + "</span></td>");
        sb.Append("<td class='right'>" + Rp(totSisa + totTungBungaPenuh) + "<br><span class='sub-detail'>" + totKali + "x angsuran</span></td>");
        sb.Append("<td class='right'>" + Rp(totTungPokok) + "</td>");
        sb.Append("<td class='right'>" + (totTungBunga > 0 ? Rp(totTungBunga) : "-") + "</td>");
        sb.Append("<td class='right'>" + (totDenda > 0 ? Rp(totDenda) : "-") + "</td>");
        // Equals the sum of each row's overdue total.
        sb.Append("<td class='right'>" + Rp(totTungPokok + totTungBunga + totDenda) + "</td>");
        sb.Append("<td></td>");
        sb.Append("<td></td>");
        sb.Append("</tr>");
        sb.Append("</table>");

        // The gross loan total is principal plus schedule interest. The remaining total adds
        // unpaid interest but no penalty. The arrears total adds overdue principal, interest and
        // penalty.
        AppendGrandTotal(sb, totPokok, totPokok + totBunga,
            totBayarPokok, totBayarFull,
            totSisa, totSisa + totTungBungaPenuh,
            totTungPokok, totTungBunga, totDenda,
            totTungPokok + totTungBunga + totDenda, "GRAND TOTAL");

        sb.Append("<div class='subtitle' style='margin-top:6px;'>Total Pinjaman Aktif: " + no + " data</div>");
        BuildTail(sb);
        return sb.ToString();
    }

    /// <summary>
    /// Puts both reports into one document under one header: a pawn section, a loan section, then a
    /// side-by-side summary with a Total column. The row rules match GenerateGadaiHtml and
    /// GeneratePinjamanHtml, so a formula change in either of them must be repeated here.
    /// </summary>
    public string GenerateHtml()
    {
        var sb = BuildHead("DAFTAR GADAI & PINJAMAN AKTIF");

        var gadaiList = gadaiDao.GetAktifWithDetails();
        int gNo = 0;
        long gTotPokok = 0, gTotBruto = 0, gTotBayar = 0, gTotSisa = 0, gTotDenda = 0, gTotBunga = 0, gTotAdmProv = 0, gTotBayarPokok = 0;
        // One value of now serves both sections, so pawn and loan rows are measured against the
        // same instant.
        long nowMs = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();

        sb.Append("<table>");
        // A full-width row labels the section inside the same table as its rows.
        sb.Append("<tr class='section-header'><td colspan='15'>--- GADAI ---</td></tr>");
        sb.Append("<tr>");
        sb.Append("<th>#</th><th width='18%'>Nasabah</th><th width='9%'>Jaminan</th><th width='5%'>Tanggal</th>");
        sb.Append("<th colspan='4'>PINJAMAN</th><th colspan='3'>PEMBAYARAN</th>");
        sb.Append("<th colspan='4'>KEWAJIBAN / TUNGGAKAN</th>");
        sb.Append("</tr>");
        sb.Append("<tr>");
        sb.Append("<th colspan='4'></th>");
        sb.Append("<th>Jumlah</th><th>Bunga</th><th>Adm+Prov</th><th>Total</th>");
        sb.Append("<th>Dibayar</th><th>Kali</th><th>Tanggal</th>");
        sb.Append("<th>Sisa</th><th>Denda</th><th>Total</th><th>Sisa Hari</th>");
        sb.Append("</tr>");

        foreach (var g in gadaiList)
        {
            gNo++;
            var n = nasabahDao.GetById(g.IdNasabah);
            var bayars = pembayaranDao.GetByGadai(g.Id);
            long dibayar = bayars.Sum(p => p.JumlahBayar);
            long pokokDibayar = bayars.Sum(p => p.JumlahBayar - p.Denda);
            int kali = bayars.Count;
            long tglTerakhir = bayars.Count > 0 ? bayars.Max(p => p.TglBayar) : 0;

            long dendaTunggakan = 0;
            int sisaHariTempo = Math.Max(0, (int)((nowMs - g.TglJatuhTempo) / 86400000));
            if (sisaHariTempo > 0 && g.DendaPerHari > 0)
            {
                int gracePeriod = settingDao.GetInt("grace_period_hari_gadai", 3);
                int hariDendaNet = Math.Max(0, sisaHariTempo - gracePeriod);
                if (hariDendaNet > 0) dendaTunggakan = (long)(g.JumlahPinjaman * (g.DendaPerHari / 100) * hariDendaNet);
            }
            long totalTagihan = g.SisaKewajiban + dendaTunggakan;
            int sisaHariJangka = Math.Max(0, (int)((g.TglJatuhTempo - nowMs) / 86400000));
            gTotPokok += g.JumlahPinjaman; gTotBruto += g.TotalKewajiban; gTotBayar += dibayar; gTotSisa += g.SisaKewajiban; gTotDenda += dendaTunggakan;
            gTotBunga += g.BungaNominal; gTotAdmProv += g.BiayaAdmin + g.BiayaProvisi; gTotBayarPokok += pokokDibayar;

            string alamat = n?.Alamat?.Jalan ?? "";
            string kota = n?.Alamat?.Kota ?? "";
            string telp = !string.IsNullOrEmpty(g.NasabahTelepon) ? g.NasabahTelepon : "";
            string taksir = g.BarangHargaTaksir > 0 ? "Taksir: " + Rp(g.BarangHargaTaksir) : "";
            sb.Append("<tr>");
            sb.Append("<td class='center'>" + gNo + "</td>");
            sb.Append("<td><strong>#" + Esc(g.NomorBon) + " - " + Esc(g.NasabahNama) + "</strong><br><span class='alamat'>" + Esc(alamat) + (!string.IsNullOrEmpty(kota) ? ", " + Esc(kota) : "") + "</span>" + (!string.IsNullOrEmpty(telp) ? "<br><span class='telp'>Telp: " + Esc(telp) + "</span>" : "") + "</td>");
            sb.Append("<td>" + Esc(g.BarangNama) + (!string.IsNullOrEmpty(taksir) ? "<br><span class='sub-detail'>" + taksir + "</span>" : "") + "</td>");
            sb.Append("<td>" + Tgl(g.TglGadai) + "<br><span class='sub-detail'>" + Esc(g.JangkaWaktuDisplay) + "</span><br><span class='sub-detail'>" + Tgl(g.TglJatuhTempo) + "</span></td>");
            sb.Append("<td class='right'>" + Rp(g.JumlahPinjaman) + "</td>");
            sb.Append("<td class='right'>" + Esc(g.BungaDisplayFull).Replace("Rp ", "") + "<br><span class='sub-detail'>Denda: " + g.DendaPerHari.ToString("N1") + "%/hr</span></td>");
            sb.Append("<td class='right'>" + Rp(g.BiayaAdmin + g.BiayaProvisi) + "</td>");
            sb.Append("<td class='right'><strong>" + Rp(g.TotalKewajiban) + "</strong></td>");
            sb.Append("<td class='right'>" + Rp(dibayar) + "</td>");
            sb.Append("<td class='center'>" + kali + "x</td>");
            sb.Append("<td>" + (tglTerakhir > 0 ? Tgl(tglTerakhir) : "-") + "</td>");
            sb.Append("<td class='right'>" + Rp(g.SisaKewajiban) + "</td>");
            sb.Append("<td>" + (dendaTunggakan > 0 ? Rp(dendaTunggakan) : "-") + "</td>");
            sb.Append("<td class='right'><strong>" + Rp(totalTagihan) + "</strong></td>");
            sb.Append("<td class='right'>" + (sisaHariJangka > 0 ? sisaHariJangka + " hr" : (sisaHariTempo > 0 ? "<span style='color:#e65100;'>-" + sisaHariTempo + " hr</span>" : "0 hr")) + "</td>");
            sb.Append("</tr>");
        }

        sb.Append("<tr class='total-row'>");
        // Labelled as a subtotal because the summary below adds the two sections together.
        sb.Append("<td colspan='4' class='right'>SUBTOTAL GADAI (" + gNo + " data)</td>");
        sb.Append("<td class='right'>" + Rp(gTotPokok) + "</td>");
        sb.Append("<td class='right'>" + Rp(gTotBunga) + "</td><td class='right'>" + Rp(gTotAdmProv) + "</td>");
        sb.Append("<td class='right'>" + Rp(gTotBruto) + "</td>");
        sb.Append("<td class='right'>" + Rp(gTotBayar) + "</td>");
        sb.Append("<td></td><td></td>");
        sb.Append("<td class='right'>" + Rp(gTotSisa) + "</td>");
        sb.Append("<td class='right'>" + (gTotDenda > 0 ? Rp(gTotDenda) : "-") + "</td>");
        sb.Append("<td class='right'>" + Rp(gTotSisa + gTotDenda) + "</td>");
        sb.Append("<td></td>");
        sb.Append("</tr>");
        sb.Append("</table>");

        // The loan section starts a second table after the pawn table has closed.
        var pinjList = pinjamanDao.GetAllWithDetails().Where(p => p.Status == StatusPinjaman.AKTIF).ToList();
        int pNo = 0;
        long pTotPokok = 0, pTotBayarPokok = 0, pTotBayarFull = 0;
        long pTotSisa = 0, pTotBungaSisa = 0, pTotTungPokok = 0, pTotTungBunga = 0, pTotDendaPinj = 0, pTotTungBungaPenuh = 0, pTotKali = 0;

        sb.Append("<table>");
        sb.Append("<tr class='section-header'><td colspan='17'>--- PINJAMAN ---</td></tr>");
        sb.Append("<tr>");
        sb.Append("<th>#</th><th width='18%'>Nasabah</th><th width='9%'>Jaminan</th><th width='5%'>Tanggal</th>");
        sb.Append("<th colspan='3'>PINJAMAN</th><th colspan='1'>PEMBAYARAN</th>");
        sb.Append("<th colspan='2'>SISA</th><th colspan='6'>TUNGGAKAN</th>");
        sb.Append("</tr>");
        sb.Append("<tr>");
        sb.Append("<th colspan='4'></th>");
        sb.Append("<th>Jumlah</th><th>Bunga/Denda</th><th>Total<br>(Pokok+Bunga)</th>");
        sb.Append("<th>Total<br>Kali<br>Tanggal</th>");
        sb.Append("<th>Pokok<br>Bunga</th><th>Total</th>");
        sb.Append("<th>Pokok</th><th>Bunga</th><th>Denda</th><th style='min-width:65px'>Jumlah</th><th>Kali</th><th>Jth Tempo</th>");
        sb.Append("</tr>");

        foreach (var p in pinjList)
        {
            pNo++;
            var n = nasabahDao.GetById(p.IdNasabah);
            var pinj = pinjamanDao.GetById(p.Id);
            var barang = barangDao.GetById(p.IdBarang);
            var trans = transaksiDao.GetByIdPinjaman(p.Id);
            long dibayar = trans.Sum(t => t.JumlahBayar);
            long pokokDibayar = trans.Sum(t => t.PokokBayar);
            int kali = trans.Count;
            long tglTerakhir = trans.Count > 0 ? trans.Max(t => t.TglBayar) : 0;
            int angKe = trans.Count > 0 ? trans.Max(t => t.AngsuranKe) : 0;

            var angsurans = angsuranDao.GetByIdPinjaman(p.Id);
            var tunggakan = angsurans.Where(a => a.Status == "BELUM" && a.TglJatuhTempo > 0 && a.TglJatuhTempo <= nowMs).ToList();
            long pokokTung = tunggakan.Sum(a => a.JumlahPokok);
            long bungaTung = tunggakan.Sum(a => a.JumlahBunga);
            int angTung = tunggakan.Count;

            var belumLunas = angsurans.Where(a => a.Status == "BELUM").OrderBy(a => a.TglJatuhTempo).ToList();
            var nextAngsuran = belumLunas.FirstOrDefault();
            string tglJatuhTempo = nextAngsuran is not null ? Tgl(nextAngsuran.TglJatuhTempo) : (belumLunas.Count > 0 ? "Tempo" : "LUNAS");
            int sisaAngsuran = Math.Max(0, p.JangkaWaktu - angKe);
            long bungaSisa = angsurans.Sum(a => a.JumlahBunga);
            long bungaTungPenuh = belumLunas.Sum(a => a.JumlahBunga);

            long dendaTung = 0;
            // Same penalty rule as the single loan report: days past due summed over the overdue
            // installments, less the days of the first one, times the rate on the method's base.
            if (pinj is not null && angTung > 0 && pinj.Periode != PeriodePembayaran.HARIAN)
            {
                var hariIni = DateTime.Now.Date;
                int totalDiff = 0;
                int firstHariLewat = 0;
                for (int i = 0; i < angTung; i++)
                {
                    DateTime tglJt = DateTimeOffset.FromUnixTimeMilliseconds(tunggakan[i].TglJatuhTempo).LocalDateTime.Date;
                    int hari = Math.Max(0, (int)(hariIni - tglJt).TotalDays);
                    if (i == 0) firstHariLewat = hari;
                    totalDiff += hari;
                }
                int hariDendaNetto = Math.Max(0, totalDiff - firstHariLewat);
                long dasarDenda = pinj.Metode == MetodeBunga.MENURUN ? Math.Max(p.SisaPokok, 0) : p.JumlahPinjaman;
                if (dasarDenda > 0 && hariDendaNetto > 0) dendaTung = (long)(dasarDenda * (pinj.DendaPerHari / 100) * hariDendaNetto);
            }
            long totalTungAll = pokokTung + bungaTung + dendaTung;

            pTotPokok += p.JumlahPinjaman; pTotBayarPokok += pokokDibayar; pTotSisa += p.SisaPokok; pTotDendaPinj += dendaTung;
            pTotBungaSisa += bungaSisa; pTotTungPokok += pokokTung; pTotTungBunga += bungaTung; pTotTungBungaPenuh += bungaTungPenuh;
            pTotKali += sisaAngsuran; pTotBayarFull += dibayar;

            string alamat = n?.Alamat?.Jalan ?? "";
            string kota = n?.Alamat?.Kota ?? "";
            string telp = n?.NoTelepon ?? "";
            long taksir = barang?.NilaiTaksir?.HargaTaksir ?? 0;
            string taksirStr = taksir > 0 ? "Taksir: " + Rp(taksir) : "";
            sb.Append("<tr>");
            sb.Append("<td class='center'>" + pNo + "</td>");
            sb.Append("<td><strong>#" + Esc(p.NomorPinjaman) + " - " + Esc(p.NasabahNama) + "</strong><br><span class='alamat'>" + Esc(alamat) + (!string.IsNullOrEmpty(kota) ? ", " + Esc(kota) : "") + "</span>" + (!string.IsNullOrEmpty(telp) ? "<br><span class='telp'>Telp: " + Esc(telp) + "</span>" : "") + "</td>");
            sb.Append("<td>" + Esc(p.BarangNama) + (!string.IsNullOrEmpty(taksirStr) ? "<br><span class='sub-detail'>" + taksirStr + "</span>" : "") + "</td>");
            sb.Append("<td>" + Tgl(p.TglPinjaman) + "<br><span class='sub-detail'>" + Esc(p.JangkaWaktuDisplay) + "</span><br><span class='sub-detail'>" + Tgl(p.TglJatuhTempo) + "</span></td>");
            sb.Append("<td class='right'>" + Rp(p.JumlahPinjaman) + "</td>");
            sb.Append("<td class='right'><strong>" + Rp(bungaSisa) + "</strong><br>" + p.BungaPersen.ToString("N1") + "% " + Esc(p.MetodeStr) + "<br><span class='sub-detail'>" + Esc(p.PeriodeStr.ToLower()) + "</span><br><span class='sub-detail'>Denda: " + (pinj?.DendaPerHari.ToString("N1") ?? "0") + "%/hr</span></td>");
            sb.Append("<td class='right'><strong>" + Rp(p.JumlahPinjaman + bungaSisa) + "</strong></td>");
            sb.Append("<td class='right'>" + Rp(dibayar) + "<br><span class='sub-detail'>" + kali + "x</span><br><span class='sub-detail'>" + (tglTerakhir > 0 ? Tgl(tglTerakhir) : "-") + "</span></td>");
            sb.Append("<td class='right'>" + p.SisaPokok.ToString("N0") + "<br><span class='sub-detail'>" + (bungaTungPenuh > 0 ? bungaTungPenuh.ToString("N0") : "0") + "</span></td>");
            sb.Append("<td class='right'><strong>" + Rp(p.SisaPokok + bungaTungPenuh) + "</strong><br><span class='sub-detail'>" + sisaAngsuran + "x angsuran</span></td>");
            sb.Append("<td class='right'>" + Rp(pokokTung) + "</td>");
            sb.Append("<td class='right'>" + (bungaTung > 0 ? Rp(bungaTung) : "-") + "</td>");
            sb.Append("<td class='right'>" + (dendaTung > 0 ? Rp(dendaTung) : "-") + "</td>");
            sb.Append("<td class='right'><strong>" + Rp(totalTungAll) + "</strong></td>");
            sb.Append("<td class='center'>" + angTung + "x</td>");
            sb.Append("<td>" + tglJatuhTempo + "</td>");
            sb.Append("</tr>");
        }

        sb.Append("<tr class='total-row'>");
        sb.Append("<td colspan='4' class='right'>SUBTOTAL PINJAMAN (" + pNo + " data)</td>");
        sb.Append("<td class='right'>" + Rp(pTotPokok) + "</td>");
        sb.Append("<td class='right'>" + Rp(pTotBungaSisa) + "</td><td class='right'>" + Rp(pTotPokok + pTotBungaSisa) + "</td>");
        sb.Append("<td class='right'>" + Rp(pTotBayarFull) + "</td>");
        sb.Append("<td class='right'>" + pTotSisa.ToString("N0") + "<br><span class='sub-detail'>" + (pTotTungBungaPenuh > 0 ? pTotTungBungaPenuh.ToString("N0") : "0") + "</span></td>");
        sb.Append("<td class='right'>" + Rp(pTotSisa + pTotTungBungaPenuh) + "<br><span class='sub-detail'>" + pTotKali + "x angsuran</span></td>");
        sb.Append("<td class='right'>" + Rp(pTotTungPokok) + "</td>");
        sb.Append("<td class='right'>" + (pTotTungBunga > 0 ? Rp(pTotTungBunga) : "-") + "</td>");
        sb.Append("<td class='right'>" + (pTotDendaPinj > 0 ? Rp(pTotDendaPinj) : "-") + "</td>");
        sb.Append("<td class='right'>" + Rp(pTotTungPokok + pTotTungBunga + pTotDendaPinj) + "</td>");
        sb.Append("<td></td>");
        sb.Append("<td></td>");
        sb.Append("</tr>");
        sb.Append("</table>");

        // The summary splits pawn and loan each into principal and total; the Total column adds
        // only the two total columns. For example, the Total Pinjaman line adds the pawn gross
        // obligation to loan principal plus schedule interest.
        sb.Append("<table style='margin-top:3px;width:65%;'>");
        sb.Append("<tr style='background:#e8eaf6;color:#1a237e;font-weight:bold;'><td style='text-align:left;width:18%;'>RINGKASAN</td><td style='text-align:center;width:28%;' colspan='2'>GADAI</td><td style='text-align:center;width:28%;' colspan='2'>PINJAMAN</td><td style='text-align:center;width:26%;' rowspan='2'>Total</td></tr>");
        sb.Append("<tr style='background:#e8eaf6;color:#1a237e;font-weight:bold;'><td></td><td style='text-align:center;'>Pokok</td><td style='text-align:center;'>Total</td><td style='text-align:center;'>Pokok</td><td style='text-align:center;'>Total</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Total Pinjaman</td><td style='text-align:right;'>" + Rp(gTotPokok) + "</td><td style='text-align:right;'>" + Rp(gTotBruto) + "</td><td style='text-align:right;'>" + Rp(pTotPokok) + "</td><td style='text-align:right;'>" + Rp(pTotPokok + pTotBungaSisa) + "</td><td style='text-align:right;font-weight:bold;'>" + Rp(gTotBruto + pTotPokok + pTotBungaSisa) + "</td></tr>");
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Total Bayar</td><td style='text-align:right;'>" + Rp(gTotBayarPokok) + "</td><td style='text-align:right;'>" + Rp(gTotBayar) + "</td><td style='text-align:right;'>" + Rp(pTotBayarPokok) + "</td><td style='text-align:right;'>" + Rp(pTotBayarFull) + "</td><td style='text-align:right;font-weight:bold;'>" + Rp(gTotBayar + pTotBayarFull) + "</td></tr>");
        // On the remaining line, the pawn total adds penalties to the remaining obligation and the
        // loan total adds unpaid interest to the remaining principal.
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Sisa</td><td style='text-align:right;'>" + Rp(gTotSisa) + "</td><td style='text-align:right;'>" + Rp(gTotSisa + gTotDenda) + "</td><td style='text-align:right;'>" + pTotSisa.ToString("N0") + "</td><td style='text-align:right;'>" + Rp(pTotSisa + pTotTungBungaPenuh) + "</td><td style='text-align:right;font-weight:bold;'>" + Rp(gTotSisa + gTotDenda + pTotSisa + pTotTungBungaPenuh) + "</td></tr>");
        // The arrears part has four cells per row (label, pawn, loan, total), one amount per kind
        // instead of the principal and total pairs above.
        sb.Append("<tr style='background:#e8eaf6;color:#1a237e;font-weight:bold;'><td style='text-align:left;'>TUNGGAKAN</td><td style='text-align:right;'>Gadai</td><td style='text-align:right;'>Pinjaman</td><td style='text-align:right;'>Total</td></tr>");
        // Pawn arrears principal is the whole remaining pawn obligation, as in the single pawn
        // summary, while loan arrears principal covers only overdue installments.
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Pokok</td><td style='text-align:right;'>" + Rp(gTotSisa) + "</td><td style='text-align:right;'>" + Rp(pTotTungPokok) + "</td><td style='text-align:right;font-weight:bold;'>" + Rp(gTotSisa + pTotTungPokok) + "</td></tr>");
        // The pawn figure is 0, as in the single pawn report: its interest is already inside the
        // remaining obligation. The loan figure is the interest on overdue installments only.
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Bunga</td><td style='text-align:right;'>0</td><td style='text-align:right;'>" + (pTotTungBunga > 0 ? Rp(pTotTungBunga) : "0") + "</td><td style='text-align:right;font-weight:bold;'>" + (pTotTungBunga > 0 ? Rp(pTotTungBunga) : "0") + "</td></tr>");
        // A penalty sum that is zero or negative prints as a plain 0.
        sb.Append("<tr class='grand-total'><td style='text-align:right;'>Denda</td><td style='text-align:right;'>" + (gTotDenda > 0 ? Rp(gTotDenda) : "0") + "</td><td style='text-align:right;'>" + (pTotDendaPinj > 0 ? Rp(pTotDendaPinj) : "0") + "</td><td style='text-align:right;font-weight:bold;'>" + (gTotDenda + pTotDendaPinj > 0 ? Rp(gTotDenda + pTotDendaPinj) : "0") + "</td></tr>");
        // The grand arrears total is the pawn remaining obligation plus its penalty, added to the
        // loan overdue principal, interest and penalty.
        sb.Append("<tr class='grand-total'><td style='text-align:right;font-weight:bold;'>Total</td><td style='text-align:right;font-weight:bold;'>" + Rp(gTotSisa + gTotDenda) + "</td><td style='text-align:right;font-weight:bold;'>" + Rp(pTotTungPokok + pTotTungBunga + pTotDendaPinj) + "</td><td style='text-align:right;font-weight:bold;'>" + Rp(gTotSisa + gTotDenda + pTotTungPokok + pTotTungBunga + pTotDendaPinj) + "</td></tr>");
        sb.Append("</table>");

        // Closing line with both record counts and their sum.
        sb.Append("<div class='subtitle' style='margin-top:6px;'>Total Gadai Aktif: " + gNo + " data | Total Pinjaman Aktif: " + pNo + " data | Total Data: " + (gNo + pNo) + "</div>");
        BuildTail(sb);
        return sb.ToString();
    }
}
