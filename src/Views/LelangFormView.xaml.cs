/*
 * Code-behind for a form page whose DataContext is a LelangFormViewModel resolved from
 * App.Services. Choosing an entry in GadaiPickerDialog writes its Id and a display label into the
 * view model, and the back action goes through MainWindow.NavService.
 */
using System.Windows;
using System.Windows.Controls;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Lanlanex.WPF.Views;

public partial class LelangFormView : Page
{
    private readonly LelangFormViewModel _vm;

    public LelangFormView()
    {
        InitializeComponent();
        _vm = App.Services.GetRequiredService<LelangFormViewModel>();
        DataContext = _vm;
    }

    private void OnSearchGadai(object sender, RoutedEventArgs e)
    {
        var dialog = new GadaiPickerDialog
        {
            Owner = Window.GetWindow(this),
        };
        // The view model is changed only when the dialog returns true and an entry was selected.
        if (dialog.ShowDialog() == true && dialog.SelectedGadai is not null)
        {
            _vm.IdGadai = dialog.SelectedGadai.Id;
            // For example, NomorBon 123 gives a label starting with "#123 — " followed by
            // NasabahNama.
            _vm.GadaiInfo = $"#{dialog.SelectedGadai.NomorBon} — {dialog.SelectedGadai.NasabahNama}";
        }
    }

    private void OnKembali(object sender, RoutedEventArgs e) => MainWindow.NavService.GoBack();
}
