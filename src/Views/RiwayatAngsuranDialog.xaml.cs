/*
 * Shows the instalment history of one loan. The constructor looks up the loan, its customer, its
 * item and its payment records through DAOs from App.Services, writes a three-line summary and
 * binds the payments to the grid. The print button turns the bound payments into an HTML table and
 * opens it modally in HtmlViewerWindow. If the loan is not found, only a message is shown and the
 * grid stays unbound, so printing does nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Views;

public partial class RiwayatAngsuranDialog : Window
{
    private readonly string _idPinjaman;
    /// <summary>
    /// Used in the printed heading and window title; it stays empty when the loan is not found.
    /// </summary>
    private          string _nomorPinjaman = string.Empty;

    public RiwayatAngsuranDialog(string idPinjaman)
    {
        InitializeComponent();
        _idPinjaman = idPinjaman;

        var pinjamanDao = App.Services.GetRequiredService<PinjamanDao>();
        var transaksiDao = App.Services.GetRequiredService<PinjamanTransaksiDao>();
        var nasabahDao = App.Services.GetRequiredService<NasabahDao>();
        var barangDao = App.Services.GetRequiredService<BarangDao>();

        var pinjaman = pinjamanDao.GetById(idPinjaman);
        if (pinjaman == null)
        {
            // Returning here leaves AngsuranGrid.ItemsSource null, which OnCetakClick checks
            // before printing.
            InfoText.Text = "Pinjaman tidak ditemukan.";
            return;
        }

        _nomorPinjaman = pinjaman.NomorPinjaman;

        var nasabah = nasabahDao.GetById(pinjaman.IdNasabah);
        var barang = barangDao.GetById(pinjaman.IdBarang);

        // Any status other than AKTIF or LUNAS is shown as deleted.
        var statusStr = pinjaman.Status switch
        {
            StatusPinjaman.AKTIF => "🟢 Aktif",
            StatusPinjaman.LUNAS => "✅ Lunas",
            _ => "❌ Dihapus"
        };

        // Loan dates are stored as Unix milliseconds and shown in local time.
        var tglPinjaman = DateTimeOffset.FromUnixTimeMilliseconds(pinjaman.TglPinjaman).LocalDateTime;
        var tglJatuhTempo = DateTimeOffset.FromUnixTimeMilliseconds(pinjaman.TglJatuhTempo).LocalDateTime;

        var transaksiList = transaksiDao.GetByIdPinjaman(idPinjaman);
        // Total paid is the sum of every payment's JumlahBayar.
        var totalBayar = transaksiList.Sum(t => t.JumlahBayar);
        // Remaining principal comes from the last payment in the order the DAO returns them. For
        // example, payments with SisaPokok 800000 and then 500000 show 500000. With no payments,
        // the full loan amount is shown.
        var sisaPokok = transaksiList.Count > 0 ? transaksiList.Last().SisaPokok : pinjaman.JumlahPinjaman;

        // N0 prints amounts with group separators and no decimals in the current culture, and F1
        // prints the interest with one decimal.
        InfoText.Text = $"No: {pinjaman.NomorPinjaman}  |  Nasabah: {nasabah?.Nama ?? "-"}  |  Barang: {barang?.Nama ?? "-"}\n"
                       + $"Status: {statusStr}  |  Pinjaman: Rp {pinjaman.JumlahPinjaman:N0}  |  Bunga: {pinjaman.BungaPersen:F1}%  |  {pinjaman.Periode} / {pinjaman.Metode}\n"
                       + $"Tgl: {tglPinjaman:dd/MM/yyyy}  |  Jatuh Tempo: {tglJatuhTempo:dd/MM/yyyy}  |  Dibayar: Rp {totalBayar:N0}  |  Sisa: Rp {sisaPokok:N0}";

        AngsuranGrid.ItemsSource = transaksiList;
    }

    private void OnCetakClick(object sender, RoutedEventArgs e)
    {
        // ItemsSource is null only when the constructor returned early.
        if (AngsuranGrid.ItemsSource == null) return;

        var html = new System.Text.StringBuilder();
        html.Append("<h2 style='text-align:center;'>RIWAYAT ANGSURAN</h2>");
        html.Append($"<p style='text-align:center;'>No: {_nomorPinjaman}</p>");
        html.Append("<table style='width:100%;border-collapse:collapse;margin-top:16px;'>");
        html.Append("<tr style='background:#007AFF;color:white;'><th style='padding:8px;text-align:left;'>#</th><th style='padding:8px;text-align:left;'>Tanggal</th><th style='padding:8px;text-align:right;'>Pokok</th><th style='padding:8px;text-align:right;'>Bunga</th><th style='padding:8px;text-align:right;'>Denda</th><th style='padding:8px;text-align:right;'>Total</th><th style='padding:8px;text-align:right;'>Sisa</th><th style='padding:8px;text-align:left;'>Metode</th></tr>");

        // The grid source is the transaction list bound in the constructor, so every grid row
        // becomes one table row.
        foreach (var t in (AngsuranGrid.ItemsSource as IEnumerable<PinjamanTransaksi>)!)
        {
            html.Append($"<tr style='border-bottom:1px solid #E0E0E0;'>"
                + $"<td style='padding:6px 8px;'>{t.AngsuranKe}</td>"
                + $"<td style='padding:6px 8px;'>{t.TglBayarDisplay}</td>"
                + $"<td style='padding:6px 8px;text-align:right;'>Rp {t.PokokBayar:N0}</td>"
                + $"<td style='padding:6px 8px;text-align:right;'>Rp {t.BungaBayar:N0}</td>"
                + $"<td style='padding:6px 8px;text-align:right;'>Rp {t.Denda:N0}</td>"
                + $"<td style='padding:6px 8px;text-align:right;'>Rp {t.JumlahBayar:N0}</td>"
                + $"<td style='padding:6px 8px;text-align:right;'>Rp {t.SisaPokok:N0}</td>"
                + $"<td style='padding:6px 8px;'>{t.MetodeBayar}</td></tr>");
        }
        html.Append("</table>");

        // Setting Owner keeps the viewer above the main window while it is open.
        var viewer = new HtmlViewerWindow(html.ToString(), "Riwayat Angsuran - " + _nomorPinjaman)
        {
            Owner = Application.Current.MainWindow
        };
        viewer.ShowDialog();
    }

    private void OnCloseClick(object sender, MouseButtonEventArgs e) => Close();
    private void OnTutupClick(object sender, RoutedEventArgs e)      => Close();
    /// <summary>
    /// DragMove is called only while the left button is down, as WPF requires.
    /// </summary>
    private void OnTitleBarDrag(object sender, MouseButtonEventArgs e)
    { if (e.LeftButton == MouseButtonState.Pressed) DragMove(); }
}
