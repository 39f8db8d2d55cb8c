/*
 * A payment page that lets the user pick a record from GadaiPickerDialog and passes its id to the
 * view model's LoadDetail. The view model, which is resolved from the service container, does the
 * rest of the work.
 */
using System.Windows.Controls;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Lanlanex.WPF.Views;

public partial class PembayaranView : Page
{
    private readonly PembayaranViewModel _vm;

    public PembayaranView()
    {
        InitializeComponent();
        _vm = App.Services.GetRequiredService<PembayaranViewModel>();
        DataContext = _vm;
    }

    private void OnSearchGadai(object sender, System.Windows.RoutedEventArgs e)
    {
        var dialog = new GadaiPickerDialog
        {
            Owner = System.Windows.Window.GetWindow(this)
        };
        // Cancelling or closing the picker leaves the current detail unchanged.
        if (dialog.ShowDialog() == true && dialog.SelectedGadai != null)
        {
            _vm.LoadDetail(dialog.SelectedGadai.Id);
        }
    }

    private void OnBackToDashboard(object sender, System.Windows.RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<DashboardView>();
    }
}
