using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class DashboardViewModel : ObservableObject
{
    public Action<string>? NavigateTo { get; set; }
    [RelayCommand] private void Load() { }
    [RelayCommand] private void GoToNasabah() { }
    [RelayCommand] private void GoToGadai() { }
    [RelayCommand] private void GoToPinjaman() { }
}
