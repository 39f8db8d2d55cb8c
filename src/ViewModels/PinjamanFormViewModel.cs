using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.ViewModels;

// PLACEHOLDER: to be written.
public partial class PinjamanFormViewModel : ObservableObject
{
    public void LoadForEdit(string idPinjaman) { }
    public void SetNasabah(string id, string label) { }
    public void SetBarang(string id, string label) { }
}
