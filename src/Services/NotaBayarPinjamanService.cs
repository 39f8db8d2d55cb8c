/*
 * Produces and shows a printable receipt for a payment on a non-pawn loan. Print looks up the
 * PinjamanNonGadai and, when found, its customer and collateral, passes them with the caller's
 * amounts to GenerateHtml, and opens the HTML in a modal HtmlViewerWindow. GenerateHtml reads the
 * business profile on every call and writes an A4-styled page with the business header, loan
 * details, payment breakdown, status line and two signature blocks. Nothing is stored.
 */
using System;
using System.Net;
using System.Text;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Views;

namespace Lanlanex.WPF.Services
{
    public class NotaBayarPinjamanService
    {
        private readonly PinjamanDao _pinjamanDao;
        private readonly NasabahDao _nasabahDao;
        private readonly BarangDao _barangDao;
        private readonly DataUsahaDao _dataUsahaDao;

        public NotaBayarPinjamanService(
            PinjamanDao pinjamanDao,
            NasabahDao nasabahDao,
            BarangDao barangDao,
            DataUsahaDao dataUsahaDao)
        {
            _pinjamanDao = pinjamanDao;
            _nasabahDao = nasabahDao;
            _barangDao = barangDao;
            _dataUsahaDao = dataUsahaDao;
        }

        public void Print(string idPinjaman, long pokokBayar, long bungaBayar, long denda, long totalBayar, string metodeBayar)
        {
            // A missing loan is reported through an error dialog and the method returns without
            // throwing, so callers get no signal beyond the dialog.
            var p = _pinjamanDao.GetById(idPinjaman);
            if (p == null)
            {
                MessageDialog.Error("Pinjaman tidak ditemukan.", "Error");
                return;
            }

            // These lookups are not checked; either result may be null, and GenerateHtml prints
            // placeholders for them.
            var nasabah = _nasabahDao.GetById(p.IdNasabah);
            var barang = _barangDao.GetById(p.IdBarang);

            var html = GenerateHtml(p, nasabah, barang, pokokBayar, bungaBayar, denda, totalBayar, metodeBayar);
            // Owner ties the viewer to the main window, and ShowDialog blocks this call until the
            // user closes it.
            var viewer = new HtmlViewerWindow(html, $"Nota Bayar - {p.NomorPinjaman}")
            {
                Owner = System.Windows.Application.Current.MainWindow
            };
            viewer.ShowDialog();
        }

        /// <summary>
        /// The four amounts are placed in the page exactly as passed; none is computed or compared
        /// with the loan here.
        /// </summary>
        private string GenerateHtml(PinjamanNonGadai p, Nasabah? n, Barang? b, long pokok, long bunga, long denda, long total, string metode)
        {
            var usaha = _dataUsahaDao.Get();

            // The payment date shown is the current local time when the receipt is built, not a
            // value read from a stored payment, so printing later shows that later day.
            var tanggalBayar = DateTimeOffset.Now.LocalDateTime;
            // TglPinjaman is Unix milliseconds, converted to local time for display.
            var tanggalPinjaman = DateTimeOffset.FromUnixTimeMilliseconds(p.TglPinjaman).LocalDateTime;

            var sb = new StringBuilder();
            sb.AppendLine("<!DOCTYPE html><html><head><meta charset='utf-8'/>");
            sb.AppendLine("<style>");
            // The @page rule sets A4 size and margins for when the page is printed.
            sb.AppendLine("@page { size: A4; margin: 15mm; }");
            sb.AppendLine("body { font-family: 'Segoe UI', Arial, sans-serif; font-size: 12pt; color: #222; padding: 0; margin: 0; }");
            sb.AppendLine(".header { text-align: center; margin-bottom: 20px; border-bottom: 2px solid #007AFF; padding-bottom: 12px; }");
            sb.AppendLine(".header h1 { font-size: 18pt; margin: 0; color: #007AFF; }");
            sb.AppendLine(".header p { font-size: 10pt; color: #666; margin: 4px 0 0 0; }");
            sb.AppendLine("h2 { font-size: 14pt; color: #333; margin: 20px 0 8px 0; border-left: 4px solid #007AFF; padding-left: 10px; }");
            sb.AppendLine("table { width: 100%; border-collapse: collapse; margin-bottom: 16px; }");
            sb.AppendLine("table.info td { padding: 5px 10px; border-bottom: 1px solid #E0E0E0; font-size: 11pt; vertical-align: top; }");
            sb.AppendLine("table.info td .lbl { color: #888; font-weight: 600; font-size: 9pt; }");
            sb.AppendLine(".total-row td { font-weight: bold; background: #E3F2FD; font-size: 13pt; padding: 8px 10px; }");
            sb.AppendLine(".footer { margin-top: 40px; display: flex; justify-content: space-between; font-size: 10pt; }");
            sb.AppendLine(".footer .sign { text-align: center; width: 200px; }");
            sb.AppendLine("</style></head><body>");

            // Header usaha
            if (usaha != null && !string.IsNullOrEmpty(usaha.NamaUsaha))
            {
                // The header block appears only when a business profile exists with a non-empty
                // NamaUsaha; without a name, address and city are not printed either.
                sb.AppendLine("<div class='header'>");
                sb.AppendLine($"<h1>{usaha.NamaUsaha}</h1>");
                if (!string.IsNullOrEmpty(usaha.Alamat))
                    sb.AppendLine($"<p>{usaha.Alamat}</p>");
                // City and phone share one line only when both are set; a phone without a city is
                // not shown at all.
                if (!string.IsNullOrEmpty(usaha.Kota) && !string.IsNullOrEmpty(usaha.Telepon))
                    sb.AppendLine($"<p>{usaha.Kota} — Telp: {usaha.Telepon}</p>");
                else if (!string.IsNullOrEmpty(usaha.Kota))
                    sb.AppendLine($"<p>{usaha.Kota}</p>");
                sb.AppendLine("</div>");
            }

            sb.AppendLine("<h2>🧾 NOTA PEMBAYARAN PINJAMAN</h2>");

            sb.AppendLine("<table class='info'>");
            sb.AppendLine($"<tr><td><span class='lbl'>No. Pinjaman</span><br/><strong>{p.NomorPinjaman}</strong></td>");
            // The MMMM pattern writes the month name in the current culture.
            sb.AppendLine($"<td><span class='lbl'>Tanggal Bayar</span><br/>{tanggalBayar:dd MMMM yyyy}</td></tr>");
            // The NIK suffix is added only when n is non-null and its Nik non-empty, so n.Nik is
            // read only after that test; a missing customer prints "-".
            sb.AppendLine($"<tr><td><span class='lbl'>Nasabah</span><br/>{WebUtility.HtmlEncode(n?.Nama ?? "-")} {(!string.IsNullOrEmpty(n?.Nik) ? "(NIK: " + WebUtility.HtmlEncode(n.Nik) + ")" : "")}</td>");
            sb.AppendLine($"<td><span class='lbl'>Barang Jaminan</span><br/>{WebUtility.HtmlEncode(b?.Nama ?? "-")}</td></tr>");
            sb.AppendLine($"<tr><td><span class='lbl'>Tanggal Pinjaman</span><br/>{tanggalPinjaman:dd MMMM yyyy}</td>");
            sb.AppendLine($"<td><span class='lbl'>Metode Bayar</span><br/>{metode}</td></tr>");
            // N0 uses the current culture's group separator and no decimals, e.g. 1500000 prints
            // as 1,500,000 under en-US or 1.500.000 under id-ID.
            sb.AppendLine($"<tr><td colspan='2'><span class='lbl'>Jumlah Pinjaman</span><br/>Rp {p.JumlahPinjaman:N0}</td></tr>");
            sb.AppendLine("</table>");

            sb.AppendLine("<h2>📊 RINCIAN PEMBAYARAN</h2>");
            sb.AppendLine("<table>");
            sb.AppendLine($"<tr><td style='padding:5px 10px;border-bottom:1px solid #E0E0E0;width:160px;color:#888;font-weight:600;'>Pokok</td><td style='padding:5px 10px;border-bottom:1px solid #E0E0E0;'>Rp {pokok:N0}</td></tr>");
            sb.AppendLine($"<tr><td style='padding:5px 10px;border-bottom:1px solid #E0E0E0;color:#888;font-weight:600;'>Bunga</td><td style='padding:5px 10px;border-bottom:1px solid #E0E0E0;'>Rp {bunga:N0}</td></tr>");
            sb.AppendLine($"<tr><td style='padding:5px 10px;border-bottom:1px solid #E0E0E0;color:#888;font-weight:600;'>Denda</td><td style='padding:5px 10px;border-bottom:1px solid #E0E0E0;'>Rp {denda:N0}</td></tr>");
            // Where the total-row class and the inline styles overlap, the inline ones win, so the
            // amount cell ends up at 14pt.
            sb.AppendLine($"<tr class='total-row'><td style='padding:8px 10px;color:#007AFF;'>TOTAL DIBAYAR</td><td style='padding:8px 10px;color:#007AFF;font-size:14pt;'><strong>Rp {total:N0}</strong></td></tr>");
            sb.AppendLine("</table>");

            // A LUNAS loan gets a check mark; any other status is shown by its enum name.
            sb.AppendLine($"<p style='text-align:center;font-size:11pt;color:#2E7D32;margin-top:16px;'>{(p.Status == StatusPinjaman.LUNAS ? "✅ Status: LUNAS" : $"Status: {p.Status}")}</p>");

            sb.AppendLine("<div class='footer'>");
            sb.AppendLine("<div class='sign'>");
            sb.AppendLine("<p>Nasabah</p><br/><br/>");
            // The signature line shows the customer's name, or a blank underline when the customer
            // was not found.
            sb.AppendLine($"<p><u>{WebUtility.HtmlEncode(n?.Nama ?? "_____________")}</u></p>");
            sb.AppendLine("</div>");
            sb.AppendLine("<div class='sign'>");
            sb.AppendLine("<p>Petugas</p><br/><br/>");
            sb.AppendLine("<p><u>_____________</u></p>");
            sb.AppendLine("</div>");
            sb.AppendLine("</div>");

            sb.AppendLine("</body></html>");
            return sb.ToString();
        }
    }
}
