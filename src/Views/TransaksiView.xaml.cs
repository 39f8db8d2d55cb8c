/*
 * Hosts the transaction ledger page: it takes TransaksiViewModel from App.Services, runs
 * LoadCommand when the page loads, and navigates back to DashboardView.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class TransaksiView : Page
{
    public TransaksiView()
    {
        InitializeComponent();
        DataContext = App.Services.GetRequiredService<TransaksiViewModel>();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
        => (DataContext as TransaksiViewModel)?.LoadCommand.Execute(null);

    private void OnBackToDashboard(object sender, RoutedEventArgs e)
        => MainWindow.NavService.NavigateTo<DashboardView>();
}
