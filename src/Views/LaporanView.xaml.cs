using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace Lanlanex.WPF.Views
{
    public partial class LaporanView : Page
    {
        public LaporanView()
        {
            InitializeComponent();

            // The view model comes from the app's service container; GetRequiredService throws if
            // LaporanViewModel isn't registered.
            var vm = App.Services.GetRequiredService<LaporanViewModel>();

            DataContext = vm;
        }

        private void OnBackToDashboard(object sender, RoutedEventArgs e)
            => MainWindow.NavService.NavigateTo<DashboardView>();
    }
}
