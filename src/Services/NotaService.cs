/*
 * Renders a Nota as one HTML receipt sized to an 80 mm width, with a title chosen from JenisNota
 * and one table row per field. Customer, item and note text are HTML-encoded, while NomorBon and
 * the numbers are inserted with their formats.
 */
using System;
using System.Net;
using System.Text;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    public class NotaService
    {
        public string GenerateHtml(Nota nota)
        {
            var sb = new StringBuilder();
            sb.Append("<html><head><style>");
            sb.Append("body { font-family: Arial, sans-serif; font-size: 10pt; width: 80mm; }");
            sb.Append("</style></head><body>");
            // Any JenisNota value not listed falls back to the plain title "NOTA".
            var jenis = nota.JenisNota switch
            {
                JenisNota.GADAI => "NOTA GADAI",
                JenisNota.PELUNASAN => "NOTA PELUNASAN",
                JenisNota.PERPANJANGAN => "NOTA PERPANJANGAN",
                JenisNota.LELANG => "NOTA LELANG",
                _ => "NOTA"
            };
            sb.Append($"<h1>{jenis}</h1>");
            sb.Append("<table border='1' cellpadding='5'>");
            sb.Append($"<tr><th>No. Bon</th><td>{nota.NomorBon}</td></tr>");
            sb.Append($"<tr><th>Nasabah</th><td>{WebUtility.HtmlEncode(nota.NasabahNama)}</td></tr>");
            sb.Append($"<tr><th>Barang</th><td>{WebUtility.HtmlEncode(nota.BarangNama)}</td></tr>");
            sb.Append($"<tr><th>Pinjaman (Rp)</th><td>Rp {nota.JumlahPinjaman:N0}</td></tr>");
            // Bunga prints with two decimals, e.g. 2.5 as 2.50, and no percent sign since the
            // header carries it.
            sb.Append($"<tr><th>Bunga (%)</th><td>{nota.Bunga:F2}</td></tr>");
            sb.Append($"<tr><th>Biaya Admin (Rp)</th><td>Rp {nota.BiayaAdmin:N0}</td></tr>");
            sb.Append($"<tr><th>Biaya Provisi (Rp)</th><td>Rp {nota.BiayaProvisi:N0}</td></tr>");
            sb.Append($"<tr><th>Denda (Rp)</th><td>Rp {nota.Denda:N0}</td></tr>");
            sb.Append($"<tr><th>Total Bayar (Rp)</th><td>Rp {nota.TotalBayar:N0}</td></tr>");
            // TglTransaksi is Unix milliseconds shown as local day/month/year; TglJatuhTempo is
            // optional and prints "-" when it has no value.
            sb.Append($"<tr><th>Tanggal</th><td>{DateTimeOffset.FromUnixTimeMilliseconds(nota.TglTransaksi).LocalDateTime:dd/MM/yyyy}</td></tr>");
            sb.Append($"<tr><th>Jatuh Tempo</th><td>{(nota.TglJatuhTempo.HasValue ? DateTimeOffset.FromUnixTimeMilliseconds(nota.TglJatuhTempo.Value).LocalDateTime.ToString("dd/MM/yyyy") : "-")}</td></tr>");
            // The Keterangan row is left out entirely when the note is null or empty.
            if (!string.IsNullOrEmpty(nota.Keterangan))
                sb.Append($"<tr><th>Keterangan</th><td>{WebUtility.HtmlEncode(nota.Keterangan)}</td></tr>");
            sb.Append("</table>");
            sb.Append("<p>Tanda Tangan: ____________________________<br/>Terima Kasih</p>");
            sb.Append("</body></html>");
            return sb.ToString();
        }
    }
}
