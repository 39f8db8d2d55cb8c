/*
 * Lets the user pick one loan from a searchable grid. The constructor loads every loan with its
 * details once, and typing in the search box filters that cached list in memory. Choosing a row by
 * button or double-click stores it in SelectedPinjaman and closes the dialog with DialogResult
 * true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Views;

public partial class PinjamanPickerDialog : Window
{
    private readonly PinjamanDao     _dao;
    /// <summary>
    /// Holds the unfiltered list, so clearing the search restores every row without another query.
    /// </summary>
    private          List<PinjamanWithDetails> _allData = new();

    public PinjamanWithDetails? SelectedPinjaman { get; private set; }

    public PinjamanPickerDialog()
    {
        InitializeComponent();
        _dao = App.Services.GetRequiredService<PinjamanDao>();
        _allData = _dao.GetAllWithDetails();
        DataGrid.ItemsSource = _allData;
    }

    private void OnSearch(object sender, System.Windows.Controls.TextChangedEventArgs e)
    {
        // Both sides are lowercased, so the query "ab" matches the number "PJ-AB01"; a blank or
        // whitespace-only query shows the full list.
        var q = SearchBox.Text?.ToLower() ?? "";
        DataGrid.ItemsSource = string.IsNullOrWhiteSpace(q)
            ? _allData
            : _allData.Where(x =>
                (x.NomorPinjaman?.ToLower().Contains(q) ?? false)
                || (x.NasabahNama?.ToLower().Contains(q) ?? false)).ToList();
    }

    private void SelectAndClose()
    {
        // With no row selected this stays null and the window remains open.
        SelectedPinjaman = DataGrid.SelectedItem as PinjamanWithDetails;
        if (SelectedPinjaman != null)
        {
            DialogResult = true;
            Close();
        }
    }

    private void OnPilihClick(object sender, RoutedEventArgs e)
        => SelectAndClose();

    private void OnRowDoubleClick(object sender, MouseButtonEventArgs e)
        => SelectAndClose();

    /// <summary>
    /// Closing without setting DialogResult makes ShowDialog return false.
    /// </summary>
    private void OnBatalClick(object sender, RoutedEventArgs e)
        => Close();

    private void OnCloseClick(object sender, MouseButtonEventArgs e)
        => Close();

    private void OnTitleBarDrag(object sender, MouseButtonEventArgs e)
    { if (e.LeftButton == MouseButtonState.Pressed) DragMove(); }
}
