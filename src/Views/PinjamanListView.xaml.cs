/*
 * Hosts a list page bound to a view model taken from the service container. On load it gives the
 * view model a navigation callback and a modal-dialog callback, then runs its load command.
 * Buttons and row double-clicks either navigate or pass the selected item to the edit command.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class PinjamanListView : Page
{
    private readonly PinjamanListViewModel _vm;
    private void OnBackToDashboard(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<DashboardView>();
    }

    public PinjamanListView()
    {
        _vm = App.Services.GetRequiredService<PinjamanListViewModel>();
        // Set before InitializeComponent so bindings created from the markup resolve against the
        // view model.
        DataContext = _vm;
        InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _vm.NavigateTo = id =>
        {

            // The id is handed to the form page through a static property, assigned before
            // navigation starts.
            PinjamanFormView.EditPinjamanId = id;

            MainWindow.NavService.NavigateTo<PinjamanFormView>();
        };

        _vm.ShowRiwayat = item =>
        {
            var dlg = new RiwayatAngsuranDialog(item.Id)
            {
                Owner = Window.GetWindow(this)
            };
            dlg.ShowDialog();
        };

        // Runs on every Loaded event, after both callbacks are in place.
        _vm.LoadCommand.Execute(null);
    }

    private void OnTambahClick(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<PinjamanFormView>();
    }

    private void OnBayarClick(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<PinjamanBayarView>();
    }

    private void OnRowDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // A double-click with no selected row does nothing.
        if(_vm.SelectedPinjaman !=null)
        {
            _vm.EditCommand.Execute(_vm.SelectedPinjaman);
        }
    }
}
