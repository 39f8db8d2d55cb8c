using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class HakAksesView : Page
{
    private readonly HakAksesViewModel _vm;

    public HakAksesView()
    {
        InitializeComponent();
        _vm = App.Services.GetRequiredService<HakAksesViewModel>();
        DataContext = _vm;
    }

    /// <summary>
    /// Runs on every Loaded, including each return to this page.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e) => _vm.Load();

    private void OnBackToSettings(object sender, RoutedEventArgs e)
        => MainWindow.NavService.NavigateTo<SettingsView>();

    /// <summary>
    /// Marked handled so a click inside a form card does not bubble to its overlay and cancel the
    /// form.
    /// </summary>
    private void OnFormClick(object sender, MouseButtonEventArgs e) => e.Handled = true;

    /// <summary>
    /// Clicking the add overlay cancels the add form through the view model.
    /// </summary>
    private void OnAddOverlayClick(object sender, MouseButtonEventArgs e) => _vm.CancelAddCommand.Execute(null);
    private void OnRenameOverlayClick(object sender, MouseButtonEventArgs e) => _vm.CancelRenameCommand.Execute(null);
}
