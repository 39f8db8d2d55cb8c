/*
 * Shows the payment history of one pawn record in a grid and can render those same rows as an HTML
 * table in a separate viewer window. The constructor fetches payments through PembayaranDao from
 * the app's service provider and turns each one into an anonymous display row, which it binds to
 * DataGrid. The print handler later reads the rows back from DataGrid.ItemsSource, so it relies on
 * the property names chosen in that projection.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Lanlanex.WPF.Views;

public partial class RiwayatBayarGadaiDialog : Window
{
    public RiwayatBayarGadaiDialog(string idGadai)
    {
        InitializeComponent();
        var pembayaranDao = App.Services.GetRequiredService<PembayaranDao>();
        var pembayaran = pembayaranDao.GetByGadai(idGadai);

        // TglBayar is read as Unix milliseconds and converted to the machine's local time, so the
        // same record can show a different hour on machines in other time zones; an empty
        // MetodeBayar shows as "-".
        var rows = pembayaran.Select(p => new
        {
            Tanggal = DateTimeOffset.FromUnixTimeMilliseconds(p.TglBayar).LocalDateTime.ToString("dd/MM/yyyy HH:mm"),
            Jumlah = p.JumlahBayar,
            Denda = p.Denda,
            Metode = string.IsNullOrEmpty(p.MetodeBayar) ? "-" : p.MetodeBayar,
            Status = p.Status.ToString()
        }).ToList();

        DataGrid.ItemsSource = rows;
    }

    private void OnTutupClick(object sender, RoutedEventArgs e) => Close();

    private void OnCetakClick(object sender, RoutedEventArgs e)
    {
        // With no bound list nothing is printed, but an empty list still yields a table holding
        // only the header row.
        if (DataGrid.ItemsSource == null) return;

        var sb = new StringBuilder();
        sb.Append("<h2 style='text-align:center;'>RIWAYAT PEMBAYARAN GADAI</h2>");

        sb.Append("<table style='width:100%;border-collapse:collapse;margin-top:16px;'>");
        sb.Append("<tr style='background:#007AFF;color:white;'><th style='padding:8px;text-align:left;'>Tanggal</th><th style='padding:8px;text-align:right;'>Jumlah</th><th style='padding:8px;text-align:right;'>Denda</th><th style='padding:8px;text-align:left;'>Metode</th><th style='padding:8px;text-align:left;'>Status</th></tr>");
        
        // The rows are anonymous types, so dynamic binding is needed; renaming a property in the
        // constructor's projection fails only here, at runtime.
        foreach (dynamic item in DataGrid.ItemsSource)
        {
            if (item != null)
            {
                // N0 formats the amounts with the current culture's group separator and no
                // decimals, for example 1500000 becomes 1,500,000 under en-US.
                sb.Append($"<tr style='border-bottom:1px solid #E0E0E0;'><td style='padding:6px 8px;'>{item.Tanggal}</td><td style='padding:6px 8px;text-align:right;'>Rp {item.Jumlah:N0}</td><td style='padding:6px 8px;text-align:right;'>Rp {item.Denda:N0}</td><td style='padding:6px 8px;'>{item.Metode}</td><td style='padding:6px 8px;'>{item.Status}</td></tr>");
            }
        }
        sb.Append("</table>");

        var viewer = new HtmlViewerWindow(sb.ToString(), "Riwayat Pembayaran Gadai");
        // The viewer is owned by the main window rather than by this dialog, and ShowDialog blocks
        // until it closes.
        viewer.Owner = Application.Current.MainWindow;
        viewer.ShowDialog();
    }
    private void OnCloseClick(object sender, MouseButtonEventArgs e) => Close();
    /// <summary>
    /// DragMove is only called while the left button is down, because WPF throws if it is called
    /// otherwise.
    /// </summary>
    private void OnTitleBarDrag(object sender, MouseButtonEventArgs e) { if (e.LeftButton == MouseButtonState.Pressed) DragMove(); }
}
