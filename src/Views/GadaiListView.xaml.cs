/*
 * Code-behind for the pawn list page. It takes its view model from the application's service
 * container, wires the model's navigation and payment-history callbacks to page navigation and a
 * modal dialog on load, and then loads the list. The radio-button filters and the buttons either
 * call commands on the same view model or navigate through the shared navigation service.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class GadaiListView : Page
{
    public GadaiListView()
    {
        InitializeComponent();
        DataContext = App.Services.GetRequiredService<GadaiListViewModel>();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is GadaiListViewModel vm)
        {
            // Whatever id the view model passes in, this callback opens the form page the same way
            // the Tambah button does.
            vm.NavigateTo = id =>
                MainWindow.NavService.NavigateTo<GadaiFormView>();
            // Owning the dialog by the page's window keeps it modal over that window; ShowDialog
            // blocks until the dialog closes.
            vm.ShowRiwayat = item =>
                new RiwayatBayarGadaiDialog(item.Id)
                {
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            // This runs on every Loaded event, so coming back to the page reloads the list.
            vm.LoadCommand.Execute(null);
        }
    }

    private void OnBackToDashboard(object sender, RoutedEventArgs e)
        => MainWindow.NavService.NavigateTo<DashboardView>();

    private void OnTambahClick(object sender, RoutedEventArgs e)
        => MainWindow.NavService.NavigateTo<GadaiFormView>();

    private void OnFilterChanged(object sender, RoutedEventArgs e)
    {
        if (DataContext is GadaiListViewModel vm)
        {
            if (sender is RadioButton rb)
            {
                // Filters are chosen by the button's visible text. Any other label, or null
                // content, falls through to a full reload.
                switch (rb.Content?.ToString())
                {
                    case "Aktif":    vm.FilterAktifCommand.Execute(null); break;
                    case "Lunas":    vm.FilterLunasCommand.Execute(null); break;
                    default:         vm.LoadCommand.Execute(null); break;
                }
            }
        }
    }
}
