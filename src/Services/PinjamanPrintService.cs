using System.Net;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Services;

public class PinjamanPrintService
{
    private readonly PinjamanDao _pinjamanDao;
    /// <summary>
    /// Used only for its schedule calculation; the record itself is read through PinjamanDao.
    /// </summary>
    private readonly PinjamanService _pinjamanService;
    private readonly NasabahDao _nasabahDao;
    private readonly BarangDao _barangDao;
    private readonly DataUsahaDao _dataUsahaDao;

    public PinjamanPrintService(
        PinjamanDao pinjamanDao,
        PinjamanService pinjamanService,
        NasabahDao nasabahDao,
        BarangDao barangDao,
        DataUsahaDao dataUsahaDao)
    {
        _pinjamanDao = pinjamanDao;
        _pinjamanService = pinjamanService;
        _nasabahDao = nasabahDao;
        _barangDao = barangDao;
        _dataUsahaDao = dataUsahaDao;
    }

    public void Print(string idPinjaman)
    {
        var p = _pinjamanDao.GetById(idPinjaman);
        if (p == null)
        {
            Views.MessageDialog.Error("Pinjaman tidak ditemukan.", "Error");
            return;
        }

        // A missing Nasabah or Barang does not abort printing; GenerateHtml prints '-' or zero in
        // their cells.
        var n = _nasabahDao.GetById(p.IdNasabah);
        var b = _barangDao.GetById(p.IdBarang);

        // The schedule is recomputed on every print from the stored amount, rate, Metode and
        // JangkaWaktu. Periode is not passed in and appears only in the labels.
        var angsuran = _pinjamanService.HitungAngsuran(
            p.JumlahPinjaman, p.BungaPersen, p.Metode, p.JangkaWaktu);

        var html = GenerateHtml(p, n, b, angsuran);
        var viewer = new Views.HtmlViewerWindow(html, "Kartu Pinjaman - " + p.NomorPinjaman)
        {
            Owner = System.Windows.Application.Current.MainWindow,
        };
        viewer.ShowDialog();
    }

    /// <summary>
    /// Each tuple in angsuran becomes one schedule row, with its five fields filling the #, Pokok,
    /// Bunga, Total and Sisa Pokok columns in order. Record text is HTML-encoded, while enum names,
    /// numbers and formatted dates are inserted as they are.
    /// </summary>
    private string GenerateHtml(PinjamanNonGadai p, Nasabah? n, Barang? b, List<(int ke, long pokok, long bunga, long total, long sisaPokok)> angsuran)
    {
        var usaha = _dataUsahaDao.Get();
        var sb = new System.Text.StringBuilder();

        sb.AppendLine("<!DOCTYPE html><html><head><meta charset='utf-8'/>");
        sb.AppendLine("<style>");
        sb.AppendLine("@page { size: A4; margin: 15mm; }");
        sb.AppendLine("body { font-family: 'Segoe UI', Arial, sans-serif; font-size: 12pt; color: #222; padding: 0; margin: 0; }");
        sb.AppendLine(".header { text-align: center; margin-bottom: 20px; border-bottom: 2px solid #007AFF; padding-bottom: 12px; }");
        sb.AppendLine(".header h1 { font-size: 18pt; margin: 0; color: #007AFF; }");
        sb.AppendLine(".header p { font-size: 10pt; color: #666; margin: 4px 0 0 0; }");
        sb.AppendLine("h2 { font-size: 14pt; color: #333; margin: 20px 0 8px 0; border-left: 4px solid #007AFF; padding-left: 10px; }");
        sb.AppendLine("table.info { width: 100%; border-collapse: collapse; margin-bottom: 16px; }");
        sb.AppendLine("table.info td { padding: 5px 10px; border-bottom: 1px solid #E0E0E0; font-size: 11pt; vertical-align: top; }");
        sb.AppendLine("table.info td .lbl { color: #888; font-weight: 600; font-size: 9pt; }");
        sb.AppendLine("table.angsuran th { background: #007AFF; color: white; padding: 8px 10px; text-align: left; font-size: 10pt; }");
        sb.AppendLine("table.angsuran td { padding: 6px 10px; border-bottom: 1px solid #E0E0E0; font-size: 10pt; }");
        // The header row is the table's first child, so striping starts on the first data row,
        // which is child 2.
        sb.AppendLine("table.angsuran tr:nth-child(even) { background: #F5F5F5; }");
        // The row appended last is the TOTAL row, so this border underlines the totals.
        sb.AppendLine("table.angsuran tr:last-child td { border-bottom: 2px solid #007AFF; }");
        sb.AppendLine(".text-right { text-align: right; }");
        sb.AppendLine(".total-row td { font-weight: bold; background: #E3F2FD !important; }");
        sb.AppendLine(".footer { margin-top: 40px; display: flex; justify-content: space-between; font-size: 10pt; }");
        sb.AppendLine(".footer .sign { text-align: center; width: 200px; }");
        sb.AppendLine(".separator { border: 0; border-top: 1px dashed #CCC; margin: 16px 0; }");
        sb.AppendLine("</style></head><body>");

        // The letterhead is shown only with a non-empty NamaUsaha. Kota and Telepon share a line
        // only when both are set, and Kota alone prints without a phone.
        if (usaha != null && !string.IsNullOrEmpty(usaha.NamaUsaha))
        {
            sb.AppendLine("<div class='header'>");
            sb.AppendLine($"<h1>{WebUtility.HtmlEncode(usaha.NamaUsaha)}</h1>");
            if (!string.IsNullOrEmpty(usaha.Alamat))
                sb.AppendLine($"<p>{WebUtility.HtmlEncode(usaha.Alamat)}</p>");
            if (!string.IsNullOrEmpty(usaha.Kota) && !string.IsNullOrEmpty(usaha.Telepon))
                sb.AppendLine($"<p>{WebUtility.HtmlEncode(usaha.Kota)} — Telp: {WebUtility.HtmlEncode(usaha.Telepon)}</p>");
            else if (!string.IsNullOrEmpty(usaha.Kota))
                sb.AppendLine($"<p>{WebUtility.HtmlEncode(usaha.Kota)}</p>");
            sb.AppendLine("</div>");
        }

        sb.AppendLine("<h2>📋 KARTU PINJAMAN</h2>");
        sb.AppendLine("<table class='info'>");
        // Both dates are stored as Unix milliseconds and printed in local time with the culture's
        // full month name.
        var tglPinjaman = DateTimeOffset.FromUnixTimeMilliseconds(p.TglPinjaman).LocalDateTime;
        var jatuhTempo = DateTimeOffset.FromUnixTimeMilliseconds(p.TglJatuhTempo).LocalDateTime;
        // Values other than AKTIF and LUNAS print their raw enum name.
        var statusText = p.Status == StatusPinjaman.AKTIF ? "🟢 Aktif" : p.Status == StatusPinjaman.LUNAS ? "✅ Lunas" : p.Status.ToString();
        sb.AppendLine("<tr>");
        sb.AppendLine($"<td><span class='lbl'>No. Pinjaman</span><br/><strong>{WebUtility.HtmlEncode(p.NomorPinjaman)}</strong></td>");
        // Only HARIAN and MINGGUAN get their own unit, and every other Periode is labelled as
        // months. For example, JangkaWaktu 6 with any other period prints '6 bulan'.
        sb.AppendLine($"<td><span class='lbl'>Jangka Waktu</span><br/>{p.JangkaWaktu} {(p.Periode == PeriodeBunga.HARIAN ? "hari" : p.Periode == PeriodeBunga.MINGGUAN ? "minggu" : "bulan")}</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        sb.AppendLine($"<td><span class='lbl'>Nasabah</span><br/>{WebUtility.HtmlEncode(n?.Nama ?? "-")} {(!string.IsNullOrEmpty(n?.Nik) ? "(NIK: " + WebUtility.HtmlEncode(n.Nik) + ")" : "")}</td>");
        sb.AppendLine($"<td><span class='lbl'>Biaya Admin</span><br/>Rp {p.BiayaAdmin:N0}</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        sb.AppendLine($"<td><span class='lbl'>No. Telepon</span><br/>{WebUtility.HtmlEncode(n?.NoTelepon ?? "-")}</td>");
        sb.AppendLine($"<td><span class='lbl'>Status</span><br/>{statusText}</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        // GetAlamat returns plain text, so it is encoded here.
        sb.AppendLine($"<td colspan='2'><span class='lbl'>Alamat</span><br/>{WebUtility.HtmlEncode(GetAlamat(n))}</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        sb.AppendLine($"<td><span class='lbl'>Barang Jaminan</span><br/>{WebUtility.HtmlEncode(b?.Nama ?? "-")}</td>");
        sb.AppendLine($"<td><span class='lbl'>Tanggal Pinjaman</span><br/>{tglPinjaman:dd MMMM yyyy}</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        // Kategori is an enum shown by its raw name; with no Barang the cell prints '-'.
        sb.AppendLine($"<td><span class='lbl'>Kategori</span><br/>{b?.Kategori.ToString() ?? "-"}</td>");
        sb.AppendLine($"<td><span class='lbl'>Jatuh Tempo</span><br/>{jatuhTempo:dd MMMM yyyy}</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine("<tr>");
        // Falls back to 0 when either the Barang or its NilaiTaksir is missing, which prints 'Rp
        // 0'.
        sb.AppendLine($"<td><span class='lbl'>Nilai Taksir</span><br/>Rp {b?.NilaiTaksir?.HargaTaksir ?? 0:N0}</td>");
        if (p.TglLunas.HasValue)
        {
            var lunas = DateTimeOffset.FromUnixTimeMilliseconds(p.TglLunas.Value).LocalDateTime;
            sb.AppendLine($"<td><span class='lbl'>Tgl Lunas</span><br/>{lunas:dd MMMM yyyy}</td>");
        }
        else
            sb.AppendLine("<td><span class='lbl'>Tgl Lunas</span><br/>-</td>");
        sb.AppendLine("</tr>");
        sb.AppendLine($"<tr style='background:#E3F2FD;'><td colspan='2' style='padding:8px 10px;'><span class='lbl'>Jumlah Pinjaman</span><br/><span style='font-size:14pt;font-weight:bold;color:#007AFF;'>Rp {p.JumlahPinjaman:N0}</span></td></tr>");
        // F1 keeps one decimal, so 2.5 prints as 2.5 and 3 as 3.0, with the separator taken from
        // the current culture. Metode and Periode print their enum names.
        sb.AppendLine($"<tr><td colspan='2'><span class='lbl'>Bunga</span><br/>{p.BungaPersen:F1}% — {p.Metode} ({p.Periode})</td></tr>");
        sb.AppendLine("</table>");

        sb.AppendLine("<hr class='separator'/>");
        sb.AppendLine("<h2>📊 DAFTAR ANGSURAN</h2>");
        sb.AppendLine("<table class='angsuran'>");
        sb.AppendLine("<tr><th>#</th><th>Pokok (Rp)</th><th>Bunga (Rp)</th><th class='text-right'>Total (Rp)</th><th class='text-right'>Sisa Pokok (Rp)</th></tr>");
        // The totals are summed from the printed rows, so they match the table exactly. An empty
        // schedule prints a zero totals row.
        long totalPokok = 0, totalBunga = 0, totalBayar = 0;
        // Rows are printed in the order HitungAngsuran returned them.
        foreach (var (ke, pokok, bunga, total, sisaPokok) in angsuran)
        {
            sb.AppendLine($"<tr><td>{ke}</td><td>{pokok:N0}</td><td>{bunga:N0}</td><td class='text-right'>{total:N0}</td><td class='text-right'>{sisaPokok:N0}</td></tr>");
            totalPokok += pokok;
            totalBunga += bunga;
            totalBayar += total;
        }
        // Sisa Pokok is a per-row balance rather than an amount paid, so its total cell shows '-'.
        sb.AppendLine($"<tr class='total-row'><td><strong>TOTAL</strong></td><td><strong>{totalPokok:N0}</strong></td><td><strong>{totalBunga:N0}</strong></td><td class='text-right'><strong>{totalBayar:N0}</strong></td><td class='text-right'>-</td></tr>");
        sb.AppendLine("</table>");

        // The remarks block is left out entirely when Keterangan is null or empty.
        if (!string.IsNullOrEmpty(p.Keterangan))
        {
            sb.AppendLine("<hr class='separator'/>");
            sb.AppendLine("<p><strong>Keterangan:</strong></p>");
            sb.AppendLine($"<p style='color:#555;'>{WebUtility.HtmlEncode(p.Keterangan)}</p>");
        }

        sb.AppendLine("<div class='footer'>");
        sb.AppendLine("<div class='sign'>");
        sb.AppendLine("<p>Peminjam</p><br/><br/>");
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

    /// <summary>
    /// Joins the non-blank parts of the Nasabah's address in a fixed order with ', '. For example,
    /// Jalan 'A', an empty Kelurahan and Kota 'B' give 'A, B'. A null Nasabah gives '-', while an
    /// address with all parts blank gives an empty string and an empty cell.
    /// </summary>
    private static string GetAlamat(Nasabah? n)
    {
        if (n == null) return "-";
        var parts = new[] { n.Alamat.Jalan, n.Alamat.Kelurahan, n.Alamat.Kecamatan, n.Alamat.Kota, n.Alamat.Provinsi };
        return string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)));
    }
}
