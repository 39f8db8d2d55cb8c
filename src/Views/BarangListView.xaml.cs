/*
 * Lists items and wires the view model's callbacks to page navigation and the history dialog.
 * Editing passes the id through BarangFormView.EditBarangId before navigating.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class BarangListView : Page
{
    private readonly BarangListViewModel _vm;

    public BarangListView()
    {
        _vm = App.Services.GetRequiredService<BarangListViewModel>();
        // DataContext is set before InitializeComponent, so bindings resolve against the view
        // model from the start.
        DataContext = _vm;

        InitializeComponent();
    }

    /// <summary>
    /// Loaded can fire again when the page is revisited; callbacks are reassigned and data reloaded
    /// each time.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        _vm.NavigateTo = (string id) =>
        {
            BarangFormView.EditBarangId = id;
            MainWindow.NavService.NavigateTo<BarangFormView>();
        };
        _vm.ShowRiwayat = (Barang item) =>
        {
            var dialog = new RiwayatJaminanDialog(item.Id)
            {
                Owner = Window.GetWindow(this)
            };
            dialog.ShowDialog();
        };
        _vm.LoadCommand.Execute(null);
    }

    /// <summary>
    /// Leaves EditBarangId null, so the form opens in create mode.
    /// </summary>
    private void OnTambahClick(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<BarangFormView>();
    }

    private void OnBackToDashboard(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<DashboardView>();
    }

    /// <summary>
    /// Any filter control change re-runs the full load; filtering happens inside the view model's
    /// load.
    /// </summary>
    private void OnFilterChanged(object sender, RoutedEventArgs e)
    {
        _vm.LoadCommand.Execute(null);
    }
}
