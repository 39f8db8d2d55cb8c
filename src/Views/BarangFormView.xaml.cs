/*
 * Hosts the item form and decides between create and edit mode from a static hand-off id set just
 * before navigation.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class BarangFormView : Page
{
    /// <summary>
    /// Set by the caller before navigating here, read once by the constructor, then cleared.
    /// </summary>
    public static string? EditBarangId { get; set; }

    public BarangFormView()
    {
        InitializeComponent();
        DataContext = App.Services.GetRequiredService<BarangFormViewModel>();

        if (EditBarangId != null)
        {
            var dao = App.Services.GetRequiredService<BarangDao>();
            var item = dao.GetById(EditBarangId);
            if (item != null && DataContext is BarangFormViewModel vm)
                vm.LoadForEdit(item);
            // Cleared even when the id was not found, so the next plain navigation opens an empty
            // form.
            EditBarangId = null;
        }
    }

    private void OnKembali(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.GoBack();
    }
}
