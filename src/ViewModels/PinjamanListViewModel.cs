using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class PinjamanListViewModel : ObservableObject
{
    public Action<string>? NavigateTo { get; set; }
    public Action<PinjamanWithDetails>? ShowRiwayat { get; set; }
    [ObservableProperty] private PinjamanWithDetails? _selectedPinjaman;
    [RelayCommand] private void Load() { }
    [RelayCommand] private void Edit(PinjamanWithDetails p) { }
}
