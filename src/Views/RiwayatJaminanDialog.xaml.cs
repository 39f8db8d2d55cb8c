/*
 * Lists the pawn and loan records tied to one item in two grids. Each DAO result is mapped to
 * anonymous rows with the status as text and the date as local dd/MM/yyyy. Both row shapes share
 * NasabahNama, JumlahPinjaman, StatusText and TglDisplay and differ only in the number column.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Views;

/// <summary>
/// Menampilkan riwayat peminjaman (gadai & pinjaman) untuk suatu barang.
/// </summary>
public partial class RiwayatJaminanDialog : Window
{
    public RiwayatJaminanDialog(string idBarang)
    {
        InitializeComponent();

        // Load gadai history
        var gadaiDao = App.Services.GetRequiredService<GadaiDao>();
        var gadaiHistory = gadaiDao.GetByBarang(idBarang);
        // TglGadai is treated as Unix milliseconds; the time of day is dropped and only the local
        // date is kept.
        GadaiGrid.ItemsSource = gadaiHistory
            .Select(g => new
            {
                g.NomorBon,
                NasabahNama = g.NasabahNama,
                g.JumlahPinjaman,
                StatusText = g.Status.ToString(),
                TglDisplay = DateTimeOffset.FromUnixTimeMilliseconds(g.TglGadai).LocalDateTime.ToString("dd/MM/yyyy")
            })
            .ToList();

        // Load pinjaman history
        var pinjamanDao = App.Services.GetRequiredService<PinjamanDao>();
        // Loans are looked up by the same item id as the pawns, so both grids describe the same
        // item.
        var pinjamanHistory = pinjamanDao.GetByBarang(idBarang);
        PinjamanGrid.ItemsSource = pinjamanHistory
            .Select(p => new
            {
                p.NomorPinjaman,
                NasabahNama = p.NasabahNama,
                p.JumlahPinjaman,
                StatusText = p.Status.ToString(),
                TglDisplay = DateTimeOffset.FromUnixTimeMilliseconds(p.TglPinjaman).LocalDateTime.ToString("dd/MM/yyyy")
            })
            .ToList();
    }

    private void OnTutupClick(object sender, RoutedEventArgs e) => Close();
    private void OnCloseClick(object sender, MouseButtonEventArgs e) => Close();
    /// <summary>
    /// The left-button check matters because DragMove throws when the button is not pressed.
    /// </summary>
    private void OnTitleBarDrag(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed) DragMove();
    }
}
