/*
 * Modal dialog for picking one pawn record. It loads every record with details once when it is
 * built and filters that list in memory as the search text changes. A choice made by double-click
 * or the Pilih button is exposed through SelectedGadai, and the dialog then closes with a true
 * result.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Views;

public partial class GadaiPickerDialog : Window
{
    private readonly GadaiDao _gadaiDao;
    public GadaiWithDetails? SelectedGadai { get; private set; }
    private List<GadaiWithDetails> _allData = new();

    public GadaiPickerDialog()
    {
        InitializeComponent();
        _gadaiDao = App.Services.GetRequiredService<GadaiDao>();
        // This is the only data load, so records changed while the dialog is open are not shown.
        _allData = _gadaiDao.GetAllWithDetails();
        DataGrid.ItemsSource = _allData;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        SearchBox.Focus();
    }

    private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        // Lowercasing both sides makes the match case-insensitive. For example, typing "ab"
        // matches a bon number "AB-12".
        var q = SearchBox.Text?.ToLower() ?? "";
        // An empty or whitespace-only query restores the full list instead of filtering.
        if (string.IsNullOrWhiteSpace(q))
        {
            DataGrid.ItemsSource = _allData;
        }
        else
        {
            // A record is kept if the query is a substring of its bon number, customer name or
            // item name. ToList keeps the filtered list fixed for the grid.
            DataGrid.ItemsSource = _allData
                .Where(g => g.NomorBon.ToLower().Contains(q) ||
                            g.NasabahNama.ToLower().Contains(q) ||
                            g.BarangNama.ToLower().Contains(q))
                .ToList();
        }
    }

    private void OnRowDoubleClick(object sender, RoutedEventArgs e)
    {
        SelectAndClose();
    }

    private void OnPilihClick(object sender, RoutedEventArgs e)
    {
        SelectAndClose();
    }

    private void SelectAndClose()
    {
        // With no row selected, SelectedGadai becomes null and the dialog stays open.
        SelectedGadai = DataGrid.SelectedItem as GadaiWithDetails;
        if (SelectedGadai != null)
        {
            DialogResult = true;
            Close();
        }
    }

    private void OnBatalClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// DialogResult is left unset here, so ShowDialog returns false, the same as Batal.
    /// </summary>
    private void OnCloseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        => Close();

    private void OnTitleBarDrag(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // DragMove may only be called while the left button is down, so other buttons are ignored.
        if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            DragMove();
    }
}
