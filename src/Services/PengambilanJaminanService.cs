/*
 * Marks the Barang linked to a settled Pinjaman as released and shows a printable HTML receipt for
 * it. Ambil loads the PinjamanNonGadai, requires its Status to be LUNAS, then loads the linked
 * Barang, and stops with a dialog at the first failed check. Only after every check passes does it
 * stamp Barang.TglKeluar and save it through BarangDao. GenerateHtml then combines the loan, the
 * Nasabah and the business profile from DataUsahaDao into an A4-styled page, which Ambil shows
 * modally in an HtmlViewerWindow owned by the main window.
 */
using System.Net;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Services;

public class PengambilanJaminanService
{
    private readonly PinjamanDao _pinjamanDao;
    private readonly BarangDao _barangDao;
    private readonly NasabahDao _nasabahDao;
    private readonly DataUsahaDao _dataUsahaDao;

    public PengambilanJaminanService(
        PinjamanDao pinjamanDao,
        BarangDao barangDao,
        NasabahDao nasabahDao,
        DataUsahaDao dataUsahaDao)
    {
        _pinjamanDao = pinjamanDao;
        _barangDao = barangDao;
        _nasabahDao = nasabahDao;
        _dataUsahaDao = dataUsahaDao;
    }

    /// <summary>
    /// Each early return shows a dialog and writes nothing. The checks run in a fixed order, so a
    /// missing loan, an unpaid loan, a missing item and an already released item each get their own
    /// message.
    /// </summary>
    public void Ambil(string idPinjaman)
    {
        var pinjaman = _pinjamanDao.GetById(idPinjaman);
        if (pinjaman == null)
        {
            Views.MessageDialog.Error("Pinjaman tidak ditemukan.", "Error");
            return;
        }

        if (pinjaman.Status != StatusPinjaman.LUNAS)
        {
            Views.MessageDialog.Warning("Pinjaman belum lunas. Jaminan belum bisa diambil.", "Peringatan");
            return;
        }

        var barang = _barangDao.GetById(pinjaman.IdBarang);
        if (barang == null)
        {
            Views.MessageDialog.Error("Barang jaminan tidak ditemukan.", "Error");
            return;
        }

        // TglKeluar holds Unix milliseconds, and zero or below means not yet released. Once it is
        // positive, a second call for the same loan only shows the info dialog, so the first
        // release time is never overwritten.
        if (barang.TglKeluar > 0)
        {
            Views.MessageDialog.Info("Barang jaminan sudah diambil sebelumnya.", "Informasi");
            return;
        }

        // The release is saved before the receipt is built and shown, so closing the viewer does
        // not undo it.
        barang.TglKeluar = DateTimeOffset.Now.ToUnixTimeMilliseconds();
        _barangDao.Update(barang);

        // A missing Nasabah does not stop the receipt: GenerateHtml receives null and prints
        // placeholders for the name and NIK.
        var nasabah = _nasabahDao.GetById(pinjaman.IdNasabah);
        var html = GenerateHtml(pinjaman, nasabah, barang);
        var viewer = new Views.HtmlViewerWindow(html, "Pengambilan Jaminan - " + pinjaman.NomorPinjaman)
        {
            Owner = System.Windows.Application.Current.MainWindow,
        };
        viewer.ShowDialog();
    }

    /// <summary>
    /// Builds the whole page as one string. Every text taken from stored records goes through
    /// WebUtility.HtmlEncode, while numbers and dates are formatted in place.
    /// </summary>
    private string GenerateHtml(PinjamanNonGadai p, Nasabah? n, Barang b)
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
        sb.AppendLine(".footer { margin-top: 40px; display: flex; justify-content: space-between; font-size: 10pt; }");
        sb.AppendLine(".footer .sign { text-align: center; width: 200px; }");
        sb.AppendLine("</style></head><body>");

        // The letterhead appears only when a business profile exists with a non-empty NamaUsaha.
        // Kota and Telepon share one line when both are set, Kota alone is printed without a
        // phone, and a Telepon without Kota is left out.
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

        sb.AppendLine("<h2>📦 NOTA PENGAMBILAN JAMINAN</h2>");
        sb.AppendLine("<table class='info'>");
        var tglPinjaman = DateTimeOffset.FromUnixTimeMilliseconds(p.TglPinjaman).LocalDateTime;
        // TglLunas is nullable; when it is absent, the Tanggal Lunas cell prints '-' instead of a
        // date.
        var tglLunas = p.TglLunas.HasValue ? (DateTime?)DateTimeOffset.FromUnixTimeMilliseconds(p.TglLunas.Value).LocalDateTime : null;
        // The printed release date is read from the clock at render time, not from
        // barang.TglKeluar.
        var tglAmbil = DateTimeOffset.Now.LocalDateTime;
        sb.AppendLine($"<tr><td><span class='lbl'>No. Pinjaman</span><br/><strong>{WebUtility.HtmlEncode(p.NomorPinjaman)}</strong></td>");
        sb.AppendLine($"<td><span class='lbl'>Tanggal Ambil</span><br/>{tglAmbil:dd MMMM yyyy}</td></tr>");
        // With no Nasabah the name shows '-' and the NIK part is dropped; the NIK suffix is also
        // dropped when NIK is empty.
        sb.AppendLine($"<tr><td><span class='lbl'>Nasabah</span><br/>{WebUtility.HtmlEncode(n?.Nama ?? "-")} {(!string.IsNullOrEmpty(n?.Nik) ? "(NIK: " + WebUtility.HtmlEncode(n.Nik) + ")" : "")}</td>");
        sb.AppendLine($"<td><span class='lbl'>Barang Jaminan</span><br/>{WebUtility.HtmlEncode(b.Nama)}</td></tr>");
        sb.AppendLine($"<tr><td><span class='lbl'>Tanggal Pinjaman</span><br/>{tglPinjaman:dd MMMM yyyy}</td>");
        sb.AppendLine($"<td><span class='lbl'>Tanggal Lunas</span><br/>{(tglLunas.HasValue ? tglLunas.Value.ToString("dd MMMM yyyy") : "-")}</td></tr>");
        // N0 groups the whole-rupiah amount by the current culture without decimals; for example,
        // 5000000 prints as 5,000,000 under en-US.
        sb.AppendLine($"<tr><td colspan='2' style='background:#E3F2FD;padding:8px 10px;'><span class='lbl'>Jumlah Pinjaman</span><br/><span style='font-size:14pt;font-weight:bold;color:#007AFF;'>Rp {p.JumlahPinjaman:N0}</span></td></tr>");
        sb.AppendLine("</table>");

        sb.AppendLine("<p style='text-align:center;font-size:11pt;margin-top:20px;'>Barang jaminan telah diterima oleh nasabah dan dikeluarkan dari sistem.</p>");

        sb.AppendLine("<div class='footer'>");
        sb.AppendLine("<div class='sign'>");
        sb.AppendLine("<p>Nasabah</p><br/><br/>");
        // The signature line falls back to a blank underline when no Nasabah was found.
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
