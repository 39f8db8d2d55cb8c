/*
 * Lists customers and, once the page is loaded, wires the view model's callbacks to view-side
 * actions: opening the form for editing and showing a history dialog. Editing passes the id
 * through NasabahFormView's static field before navigating, because the form reads that field in
 * its constructor.
 */
using System.Windows.Controls;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Views;

public partial class NasabahListView : Page
{
    public NasabahListView()
    {
        InitializeComponent();
        DataContext = App.Services.GetRequiredService<NasabahListViewModel>();
    }

    private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
    {
        if (DataContext is NasabahListViewModel vm)
        {
            // Runs on every Loaded event, so returning to this page reassigns the callbacks and
            // reruns LoadCommand.
            vm.NavigateTo = (id) =>
            {
                NasabahFormView.EditNasabahId = id;
                MainWindow.NavService.NavigateTo<NasabahFormView>();
            };

            vm.ShowRiwayat = (item) =>
            {
                var dialog = new RiwayatNasabahDialog(item.Id)
                {
                    Owner = System.Windows.Window.GetWindow(this)
                };
                dialog.ShowDialog();
            };

            vm.LoadCommand.Execute(null);
        }
    }

    private void OnTambahClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // Navigates without setting EditNasabahId, so the form opens with no record preloaded.
        MainWindow.NavService.NavigateTo<NasabahFormView>();
    }

    private void OnRiwayatClick(object sender, System.Windows.RoutedEventArgs e)
    {
        // Does nothing when no row is selected.
        if (DataContext is NasabahListViewModel vm && vm.SelectedNasabah != null)
        {
            var dialog = new RiwayatNasabahDialog(vm.SelectedNasabah.Id)
            {
                Owner = System.Windows.Window.GetWindow(this)
            };
            dialog.ShowDialog();
        }
    }

    private void OnBackToDashboard(object sender, System.Windows.RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<DashboardView>();
    }
}
