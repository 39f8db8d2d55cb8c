/*
 * Modal picker listing items that are not tied to an active pawn record, with a case-insensitive
 * text filter. The list is fetched once in the constructor, and searches filter that in-memory
 * copy. The chosen item is exposed through SelectedBarang with DialogResult true.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Views;

public partial class BarangPickerDialog : Window
{
    private readonly BarangDao _barangDao;
    private readonly GadaiDao _gadaiDao;
    public Barang? SelectedBarang { get; private set; }

    private List<Barang> _allData = new();

    public BarangPickerDialog()
    {
        InitializeComponent();
        _barangDao = App.Services.GetRequiredService<BarangDao>();
        _gadaiDao = App.Services.GetRequiredService<GadaiDao>();

        // A HashSet of ids held by active pawn records makes each exclusion check a constant-time
        // lookup.
        var aktifIds = _gadaiDao.GetAktif().Select(g => g.IdBarang).ToHashSet();
        _allData = _barangDao.GetAll().Where(b => !aktifIds.Contains(b.Id)).ToList();

        DataGrid.ItemsSource = _allData;
    }

    private void OnLoaded(object s, RoutedEventArgs e) => SearchBox.Focus();

    private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        // The query is lowercased but not trimmed, so "  em" with leading spaces will not match
        // "Emas".
        var q = SearchBox.Text?.ToLower() ?? "";
        // Matching is a substring test on the name or the category's text, e.g. "em" matches
        // "Emas". A blank or whitespace-only query restores the full list.
        DataGrid.ItemsSource = string.IsNullOrWhiteSpace(q)
            ? _allData
            : _allData.Where(b =>
                b.Nama.ToLower().Contains(q)
                || b.Kategori.ToString().ToLower().Contains(q)).ToList();
    }

    private void OnRowDoubleClick(object sender, RoutedEventArgs e) => SelectAndClose();
    private void OnPilihClick(object sender, RoutedEventArgs e) => SelectAndClose();

    /// <summary>
    /// With no row selected the dialog stays open, so a double-click on empty space does nothing.
    /// </summary>
    private void SelectAndClose()
    {
        SelectedBarang = DataGrid.SelectedItem as Barang;
        if (SelectedBarang != null) { DialogResult = true; Close(); }
    }
    private void OnBatalClick(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    /// <summary>
    /// Closing without setting DialogResult makes ShowDialog return false, the same as Batal.
    /// </summary>
    private void OnCloseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        Close();
    }

    private void OnTitleBarDrag(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            DragMove();
    }
}
