using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class HakAksesViewModel : ObservableObject
{
    public void Load() { }
    [RelayCommand] private void CancelAdd() { }
    [RelayCommand] private void CancelRename() { }
}
