using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class GadaiListViewModel : ObservableObject
{
    public Action<string>? NavigateTo { get; set; }
    public Action<GadaiWithDetails>? ShowRiwayat { get; set; }
    [RelayCommand] private void Load() { }
    [RelayCommand] private void FilterAktif() { }
    [RelayCommand] private void FilterLunas() { }
}
