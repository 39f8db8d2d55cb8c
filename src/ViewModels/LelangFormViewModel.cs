using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class LelangFormViewModel : ObservableObject
{
    [ObservableProperty] private string _idGadai = string.Empty;
    [ObservableProperty] private string _gadaiInfo = string.Empty;
}
