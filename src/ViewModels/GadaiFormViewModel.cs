using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class GadaiFormViewModel : ObservableObject
{
    public void SetNasabah(string id, string nama, string label) { }
    public void SetBarang(string id, string nama, string label) { }
}
