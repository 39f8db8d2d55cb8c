using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class NasabahListViewModel : ObservableObject
{
    public Action<string>? NavigateTo { get; set; }
    public Action<Nasabah>? ShowRiwayat { get; set; }
    [ObservableProperty] private Nasabah? _selectedNasabah;
    [RelayCommand] private void Load() { }
}
