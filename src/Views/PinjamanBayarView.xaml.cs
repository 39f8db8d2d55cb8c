/*
 * The search button opens PinjamanPickerDialog, owned by this page's window. A confirmed choice
 * passes the selected id to LoadPinjaman on the view model, which is resolved from the service
 * container.
 */
using System.Windows.Controls;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Lanlanex.WPF.Views;

public partial class PinjamanBayarView : Page
{
    private readonly PinjamanBayarViewModel _vm;

    public PinjamanBayarView()
    {
        InitializeComponent();
        _vm = App.Services.GetRequiredService<PinjamanBayarViewModel>();
        DataContext = _vm;
    }

    private void OnCariPinjaman(object sender, System.Windows.RoutedEventArgs e)
    {
        var dialog = new PinjamanPickerDialog
        {
            Owner = System.Windows.Window.GetWindow(this)
        };
        // Only a true dialog result with a selection triggers a reload; anything else keeps the
        // current state.
        if (dialog.ShowDialog() == true && dialog.SelectedPinjaman != null)
        {
            _vm.LoadPinjaman(dialog.SelectedPinjaman.Id);
        }
    }

    private void OnBackToDashboard(object sender, System.Windows.RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<DashboardView>();
    }
}
