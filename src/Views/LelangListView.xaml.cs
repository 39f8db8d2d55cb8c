/*
 * Lists lelang records on a page whose view model comes from the app's service container. OnLoaded
 * fills the list through the view model's load command, and the two button handlers move to the
 * form page or back to the dashboard.
 */
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Lanlanex.WPF.Views
{
    public partial class LelangListView : Page
    {
        public LelangListView()
        {
            InitializeComponent();
            DataContext = App.Services.GetRequiredService<LelangListViewModel>();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The type check skips loading if the DataContext no longer holds this view model.
            if (DataContext is LelangListViewModel vm)
                vm.LoadCommand.Execute(null);
        }

        private void OnTambahClick(object sender, RoutedEventArgs e)
            => MainWindow.NavService.NavigateTo<LelangFormView>();

        private void OnBackToDashboard(object sender, RoutedEventArgs e)
            => MainWindow.NavService.NavigateTo<DashboardView>();
    }
}
