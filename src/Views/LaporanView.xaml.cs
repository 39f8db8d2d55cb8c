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

            // Each report opens modally in the HTML viewer. The day's and month's totals are
            // reloaded every time the page is shown.
            vm.ShowHtml = (html, judul) =>
                new HtmlViewerWindow(html, judul) { Owner = Application.Current.MainWindow }.ShowDialog();
            Loaded += (_, _) => vm.LoadCommand.Execute(null);
        }

        private void OnPerNasabahClick(object sender, RoutedEventArgs e)
        {
            // Cancelling the picker shows no report.
            var dialog = new NasabahPickerDialog { Owner = Window.GetWindow(this) };
            if (dialog.ShowDialog() == true && dialog.SelectedNasabah != null)
                ((LaporanViewModel)DataContext).LihatPerNasabahCommand.Execute(dialog.SelectedNasabah);
        }

        private void OnBackToDashboard(object sender, RoutedEventArgs e)
            => MainWindow.NavService.NavigateTo<DashboardView>();
    }
}
