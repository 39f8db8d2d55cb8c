using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class BarangListViewModel : ObservableObject
{
    public Action<string>? NavigateTo { get; set; }
    public Action<Barang>? ShowRiwayat { get; set; }
    [RelayCommand] private void Load() { }
}
