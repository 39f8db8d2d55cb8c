/*
 * A loan form page that fills the view model from two pickers and can push the customer or item
 * forms inline to create a missing record. A caller may set the static EditPinjamanId before
 * constructing the page to load an existing loan. Each pushed form receives an OnSaved callback
 * once it has loaded, and that callback navigates back to this page after saving.
 */
using System.Windows.Controls;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Lanlanex.WPF.Views;

public partial class PinjamanFormView : Page
{
    private readonly PinjamanFormViewModel _vm;

    public static string? EditPinjamanId { get; set; }

    public PinjamanFormView()
    {
        InitializeComponent();
        _vm = App.Services.GetRequiredService<PinjamanFormViewModel>();
        DataContext = _vm;

        if (EditPinjamanId != null)
        {
            _vm.LoadForEdit(EditPinjamanId);
            // Reset after loading so that later constructions start without edit data.
            EditPinjamanId = null;
        }
    }

    private void OnKembali(object sender, System.Windows.RoutedEventArgs e)
    {
        MainWindow.NavService.GoBack();
    }

    private void OnCariNasabah(object sender, System.Windows.RoutedEventArgs e)
    {
        var dialog = new NasabahPickerDialog
        {
            Owner = System.Windows.Window.GetWindow(this)
        };
        if (dialog.ShowDialog() == true && dialog.SelectedNasabah != null)
        {
            // The label shown for the customer joins Nama and Nik with a dash.
            _vm.SetNasabah(dialog.SelectedNasabah.Id,
                $"{dialog.SelectedNasabah.Nama} — {dialog.SelectedNasabah.Nik}");
        }
    }

    private void OnTambahNasabah(object sender, System.Windows.RoutedEventArgs e)
    {
        var form = new NasabahFormView();
        form.Loaded += (_, _) =>
        {
            if (form.DataContext is NasabahFormViewModel nvm)
            {
                // BeginInvoke queues the GoBack on the form's dispatcher instead of running it
                // inside the view model's save call.
                nvm.OnSaved = () => form.Dispatcher.BeginInvoke(() =>
                {
                    MainWindow.NavService.GoBack();
                });
            }
        };
        MainWindow.NavService.PushPage(form);
    }

    private void OnCariBarang(object sender, System.Windows.RoutedEventArgs e)
    {
        var dialog = new BarangPickerDialog
        {
            Owner = System.Windows.Window.GetWindow(this)
        };
        if (dialog.ShowDialog() == true && dialog.SelectedBarang != null)
        {
            // The label formats the appraisal price with N0, so 1500000 shows as "Rp 1,500,000"
            // under an en-US culture.
            _vm.SetBarang(dialog.SelectedBarang.Id,
                $"{dialog.SelectedBarang.Nama} — Rp {dialog.SelectedBarang.NilaiTaksir.HargaTaksir:N0}");
        }
    }

    private void OnTambahBarang(object sender, System.Windows.RoutedEventArgs e)
    {
        var form = new BarangFormView();
        form.Loaded += (_, _) =>
        {
            if (form.DataContext is BarangFormViewModel bvm)
            {
                bvm.OnSaved = () => form.Dispatcher.BeginInvoke(() =>
                {
                    MainWindow.NavService.GoBack();
                });
            }
        };
        MainWindow.NavService.PushPage(form);
    }
}
