using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.ViewModels;

namespace Lanlanex.WPF.Views;

public partial class UsersView : Page
{
    private readonly UsersViewModel _vm;

    public UsersView()
    {
        InitializeComponent();
        _vm = App.Services.GetRequiredService<UsersViewModel>();
        DataContext = _vm;
    }

    private void OnLoaded(object sender, RoutedEventArgs e) => _vm.Load();

    private void OnBackToDashboard(object sender, RoutedEventArgs e)
        => MainWindow.NavService.NavigateTo<DashboardView>();

    /// <summary>
    /// A PasswordBox cannot be bound, so its text is handed to the view model here and the box is
    /// cleared after each use.
    /// </summary>
    private void OnTambahClick(object sender, RoutedEventArgs e)
    {
        _vm.Password = PasswordBox.Password;
        _vm.TambahCommand.Execute(null);
        PasswordBox.Clear();
    }

    private void OnGantiPasswordClick(object sender, RoutedEventArgs e)
    {
        _vm.Password = PasswordBox.Password;
        _vm.GantiPasswordCommand.Execute(null);
        PasswordBox.Clear();
    }
}
