/*
 * Hosts the customer form page. When a caller has set the static EditNasabahId before navigating
 * here, the constructor loads that record into the view model for editing.
 */
using System.Windows.Controls;
using Lanlanex.WPF.ViewModels;
using Microsoft.Extensions.DependencyInjection;

namespace Lanlanex.WPF.Views;

public partial class NasabahFormView : Page
{
    public static string? EditNasabahId { get; set; }

    public NasabahFormView()
    {
        InitializeComponent();
        DataContext = App.Services.GetRequiredService<NasabahFormViewModel>();

        if (EditNasabahId != null)
        {
            var dao = App.Services.GetRequiredService<Data.DAO.NasabahDao>();
            var nasabah = dao.GetById(EditNasabahId);
            if (nasabah != null && DataContext is NasabahFormViewModel vm)
            {
                vm.LoadForEdit(nasabah);
            }
            // Cleared after use, even when the id matched no record, so the next construction
            // opens without a preloaded record.
            EditNasabahId = null;
        }
    }

    private void OnKembali(object sender, System.Windows.RoutedEventArgs e)
    {
        MainWindow.NavService.GoBack();
    }
}
