/*
 * Shows customers, either all of them or those matching a search term, and runs edit, history and
 * delete on the customer passed as the command parameter. Each change to KataKunci reloads the
 * list, choosing between the list service and the search service. Edit and Riwayat only hand the
 * id or the customer to NavigateTo and ShowRiwayat; if the view has not set these, the commands do
 * nothing. A successful delete reloads the list, and an InvalidOperationException becomes a
 * message.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels
{
    /// <summary>
    /// The customer list: search, and per customer edit, history and delete. Opening the form or
    /// the history dialog goes through NavigateTo and ShowRiwayat, which the view sets.
    /// </summary>
    public partial class NasabahListViewModel : ObservableObject
    {
        private readonly DaftarNasabahService _daftar;
        private readonly CariNasabahService _cari;
        private readonly HapusNasabahService _hapus;
        private readonly NotificationService _notif;

        public Action<string>? NavigateTo { get; set; }
        public Action<Nasabah>? ShowRiwayat { get; set; }

        public ObservableCollection<Nasabah> DaftarNasabah { get; } = new();
        [ObservableProperty] private Nasabah? _selectedNasabah;
        [ObservableProperty] private string _kataKunci = string.Empty;
        [ObservableProperty] private string _hasilMessage = string.Empty;
        [ObservableProperty] private bool _hasResult;

        public NasabahListViewModel(DaftarNasabahService daftar, CariNasabahService cari,
            HapusNasabahService hapus, NotificationService notif)
        {
            _daftar = daftar;
            _cari = cari;
            _hapus = hapus;
            _notif = notif;
        }

        partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

        // The list follows the search box as the user types.
        partial void OnKataKunciChanged(string value) => Load();

        [RelayCommand]
        private void Load()
        {
            // A blank or whitespace-only term lists every customer; otherwise the term is trimmed
            // first, so "  abc " searches for "abc".
            var list = string.IsNullOrWhiteSpace(KataKunci) ? _daftar.Execute() : _cari.Execute(KataKunci.Trim());
            DaftarNasabah.Clear();
            foreach (var n in list)
                DaftarNasabah.Add(n);
        }

        [RelayCommand]
        private void Edit(Nasabah? nasabah)
        {
            if (nasabah != null) NavigateTo?.Invoke(nasabah.Id);
        }

        [RelayCommand]
        private void Riwayat(Nasabah? nasabah)
        {
            if (nasabah != null) ShowRiwayat?.Invoke(nasabah);
        }

        [RelayCommand]
        private void Hapus(Nasabah? nasabah)
        {
            // A null parameter ends the command without a message.
            if (nasabah == null) return;
            try
            {
                // NasabahDao.Delete refuses a customer who still has pawns or loans.
                _hapus.Execute(nasabah.Id);
                // The reload keeps the current search term, so the filter stays as the user left
                // it and the deleted customer drops out.
                Load();
                // The name is read from the parameter object, which is still held after the reload
                // replaced the list items.
                HasilMessage = $"✅ Nasabah {nasabah.Nama} dihapus";
                _notif.ShowSuccess(HasilMessage);
            }
            catch (InvalidOperationException ex)
            {
                HasilMessage = $"❌ Error: {ex.Message}";
            }
        }
    }
}
