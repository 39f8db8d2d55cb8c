/*
 * Code-behind for the pawn form. It opens the customer and item pickers and passes each selection
 * to the view model as an id, name and display label. The "new" buttons navigate to the creation
 * forms.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class GadaiFormView : Page
{
    private readonly GadaiFormViewModel _vm;

    public GadaiFormView()
    {
        InitializeComponent();
        _vm = App.Services.GetRequiredService<GadaiFormViewModel>();
        DataContext = _vm;
    }

    private void OnSearchNasabah(object sender, RoutedEventArgs e)
    {
        // Owner keeps the picker centred on and above the main window while it blocks input.
        var dialog = new NasabahPickerDialog
        {
            Owner = Window.GetWindow(this)
        };
        // Cancel or close yields false, so the current selection in the view model is left
        // unchanged.
        if (dialog.ShowDialog() == true && dialog.SelectedNasabah != null)
        {
            var n = dialog.SelectedNasabah;
            // The label joins name and NIK with an em dash for display.
            _vm.SetNasabah(n.Id, n.Nama, $"{n.Nama} — {n.Nik}");
        }
    }

    private void OnNewNasabah(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<NasabahFormView>();
    }

    private void OnSearchBarang(object sender, RoutedEventArgs e)
    {
        var dialog = new BarangPickerDialog
        {
            Owner = Window.GetWindow(this)
        };
        if (dialog.ShowDialog() == true && dialog.SelectedBarang != null)
        {
            var b = dialog.SelectedBarang;
            // N0 formats the appraised price with thousand separators and no decimals, following
            // the current culture.
            _vm.SetBarang(b.Id, b.Nama, $"{b.Nama} — Rp {b.NilaiTaksir.HargaTaksir:N0}");
        }
    }

    private void OnNewBarang(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<BarangFormView>();
    }

    private void OnKembali(object sender, RoutedEventArgs e)
    {
        // Returns to the previous page in the frame's history rather than a fixed page.
        MainWindow.NavService.GoBack();
    }
}
