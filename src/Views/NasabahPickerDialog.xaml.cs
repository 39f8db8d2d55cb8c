/*
 * A modal picker that loads all customers once at construction and filters that in-memory list as
 * the user types, matching on Nama, Nik or NoTelepon. A double-click or the choose button hands
 * back the selected row through SelectedNasabah with DialogResult true. Cancel sets DialogResult
 * to false.
 */
using System.Windows.Controls;
using System.Windows.Input;
using Lanlanex.WPF.ViewModels;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Microsoft.Extensions.DependencyInjection;

namespace Lanlanex.WPF.Views;

public partial class NasabahPickerDialog : System.Windows.Window
{
    public Nasabah? SelectedNasabah { get; private set; }
    private readonly NasabahDao _nasabahDao;
    private List<Nasabah> _allData = new();

    public NasabahPickerDialog()
    {
        InitializeComponent();
        _nasabahDao = App.Services.GetRequiredService<NasabahDao>();
        _allData = _nasabahDao.GetAll();
        DataGrid.ItemsSource = _allData;
    }

    private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        SearchBox.Focus();
    }

    private void OnSearchTextChanged(object sender, TextChangedEventArgs e)
    {
        // Lower-casing both the query and each field gives a case-insensitive substring match; for
        // example, "bud" matches the name "Budi".
        var q = SearchBox.Text?.ToLower() ?? "";
        // Blank or whitespace-only text restores the full list instead of filtering.
        if (string.IsNullOrWhiteSpace(q))
        {
            DataGrid.ItemsSource = _allData;
            return;
        }
        DataGrid.ItemsSource = _allData
            .Where(n => n.Nama.ToLower().Contains(q) ||
                        n.Nik.ToLower().Contains(q) ||
                        n.NoTelepon.ToLower().Contains(q))
            .ToList();
    }

    private void OnRowDoubleClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectAndClose();
    }

    private void OnPilihClick(object sender, System.Windows.RoutedEventArgs e)
    {
        SelectAndClose();
    }

    private void SelectAndClose()
    {
        SelectedNasabah = DataGrid.SelectedItem as Nasabah;
        // With no row selected, the dialog stays open and DialogResult is left unset.
        if (SelectedNasabah != null)
        {
            DialogResult = true;
            Close();
        }
    }

    private void OnBatalClick(object sender, System.Windows.RoutedEventArgs e)
    {
        DialogResult = false;
        Close();
    }

    private void OnCloseClick(object sender, MouseButtonEventArgs e)
    {
        // Closing from the title bar leaves DialogResult unset, so ShowDialog returns false to the
        // caller.
        Close();
    }

    private void OnTitleBarDrag(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
            DragMove();
    }
}
