/*
 * Settings page code-behind that takes its view model from the app's service container, reloads it
 * and matches its dark-mode flag to the active theme on each load, and navigates back to the
 * dashboard.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;
using Lanlanex.WPF.Helpers;

namespace Lanlanex.WPF.Views;

public partial class SettingsView : Page
{
    public SettingsView()
    {
        InitializeComponent();
        DataContext = App.Services.GetRequiredService<SettingsViewModel>();
    }

    private void OnBackToDashboard(object sender, RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<DashboardView>();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        if (DataContext is SettingsViewModel vm)
        {
            vm.Load();
            // Assigned after Load so the flag matches the theme actually applied, overriding any
            // value Load may have set.
            vm.IsDarkMode = ThemeManager.CurrentTheme == ThemeManager.DarkTheme;
        }
    }
}
