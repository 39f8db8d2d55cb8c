/*
 * Dashboard page whose view model is resolved from the service container. On load it gets a
 * tag-to-page navigation callback and loads its data. Tile clicks go either through view model
 * commands or straight to NavService.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class DashboardView : Page
{
    public DashboardView()
    {
        InitializeComponent();
        DataContext = App.Services.GetRequiredService<DashboardViewModel>();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        var dashVm = DataContext as DashboardViewModel;
        if (dashVm != null)
        {
            // Maps the view model's string tags to pages; an unrecognised tag is ignored.
            dashVm.NavigateTo = (tag) =>
            {
                var nav = MainWindow.NavService;
                switch (tag)
                {
                    case "nasabah":    nav.NavigateTo<NasabahListView>(); break;
                    case "gadai":      nav.NavigateTo<GadaiListView>(); break;
                    case "pembayaran": nav.NavigateTo<PembayaranGabunganView>(); break;
                    case "barang":     nav.NavigateTo<BarangListView>(); break;
                    case "pinjaman":   nav.NavigateTo<PinjamanListView>(); break;
                }
            };
            // Data loads on every Loaded, so returning to the dashboard refreshes it.
            dashVm.LoadCommand.Execute(null);
        }
    }

    /// <summary>
    /// Runs the view model's command rather than navigating directly; nothing happens if
    /// DataContext is not a DashboardViewModel.
    /// </summary>
    private void OnNasabahClick(object s, System.Windows.Input.MouseButtonEventArgs e)
    {
        var vm = DataContext as DashboardViewModel;
        if (vm != null) vm.GoToNasabahCommand.Execute(null);
    }

    private void OnGadaiClick(object s, System.Windows.Input.MouseButtonEventArgs e)
    {
        var vm = DataContext as DashboardViewModel;
        if (vm != null) vm.GoToGadaiCommand.Execute(null);
    }

    private void OnGadaiBaruClick(object s, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<GadaiFormView>();
    }

    private void OnPinjamanBaruClick(object s, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<PinjamanFormView>();
    }

    private void OnBayarClick(object s, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<PembayaranGabunganView>();
    }

    private void OnAmbilJaminanClick(object s, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<PinjamanListView>();
    }

    private void OnPinjamanClick(object s, System.Windows.Input.MouseButtonEventArgs e)
    {
        var vm = DataContext as DashboardViewModel;
        if (vm != null) vm.GoToPinjamanCommand.Execute(null);
    }
}
