/*
 * Shows one customer's pawn and loan history in two grids. Unlike the item history dialog, it
 * binds the DAO results directly, so the grid columns see the model objects' own properties and
 * values with no reformatting here.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data;
using Lanlanex.WPF.Data.DAO;

namespace Lanlanex.WPF.Views;

/// <summary>
/// Dialog riwayat peminjaman nasabah (gadai + pinjaman).
/// </summary>
public partial class RiwayatNasabahDialog : Window
{
    public RiwayatNasabahDialog(string idNasabah)
    {
        InitializeComponent();

        // Load gadai history
        var gadaiDao = App.Services.GetRequiredService<GadaiDao>();
        var gadaiHistory = gadaiDao.GetRiwayatNasabah(idNasabah);
        // Any date or status formatting must come from the grid's bindings, because no projection
        // is done.
        GadaiGrid.ItemsSource = gadaiHistory;

        // Load pinjaman history
        var pinjamanDao = App.Services.GetRequiredService<PinjamanDao>();
        var pinjamanHistory = pinjamanDao.GetByNasabah(idNasabah);
        PinjamanGrid.ItemsSource = pinjamanHistory;
    }

    private void OnTutupClick(object sender, RoutedEventArgs e) => Close();
    private void OnCloseClick(object sender, MouseButtonEventArgs e) => Close();
    /// <summary>
    /// DragMove is called only while the left button is held, because WPF throws otherwise.
    /// </summary>
    private void OnTitleBarDrag(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed) DragMove();
    }
}
