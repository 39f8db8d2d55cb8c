using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels
{
    /// <summary>
    /// The goods list with its Semua / Tersedia / Digadai filter, and per item edit, history and
    /// delete. Opening the form or the history dialog goes through NavigateTo and ShowRiwayat.
    /// </summary>
    public partial class BarangListViewModel : ObservableObject
    {
        private readonly BarangDao _barangDao;
        private readonly GadaiDao _gadaiDao;
        private readonly NotificationService _notif;

        public Action<string>? NavigateTo { get; set; }
        public Action<Barang>? ShowRiwayat { get; set; }

        public ObservableCollection<Barang> DaftarBarang { get; } = new();
        // Both false means Semua.
        [ObservableProperty] private bool _filterTersedia;
        [ObservableProperty] private bool _filterDigadai;
        [ObservableProperty] private string _hasilMessage = string.Empty;
        [ObservableProperty] private bool _hasResult;

        public BarangListViewModel(BarangDao barangDao, GadaiDao gadaiDao, NotificationService notif)
        {
            _barangDao = barangDao;
            _gadaiDao = gadaiDao;
            _notif = notif;
        }

        partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

        // The radio buttons' Checked handler may run LoadCommand before the binding has written
        // the new filter here, so a filter change reloads as well.
        partial void OnFilterTersediaChanged(bool value) => Load();
        partial void OnFilterDigadaiChanged(bool value) => Load();

        [RelayCommand]
        private void Load()
        {
            // Digadai means in an active pawn (AKTIF or DIPERPANJANG), the same rule as
            // BarangPickerDialog; Tersedia is every other item.
            var aktifIds = _gadaiDao.GetAktif().Select(g => g.IdBarang).ToHashSet();
            var list = _barangDao.GetAll().Where(b =>
                FilterTersedia ? !aktifIds.Contains(b.Id) : !FilterDigadai || aktifIds.Contains(b.Id));
            DaftarBarang.Clear();
            foreach (var b in list)
                DaftarBarang.Add(b);
        }

        [RelayCommand]
        private void Edit(Barang? barang)
        {
            if (barang != null) NavigateTo?.Invoke(barang.Id);
        }

        [RelayCommand]
        private void Riwayat(Barang? barang)
        {
            if (barang != null) ShowRiwayat?.Invoke(barang);
        }

        [RelayCommand]
        private void Hapus(Barang? barang)
        {
            if (barang == null) return;
            try
            {
                // BarangDao.Delete refuses an item still used by a pawn or a loan.
                _barangDao.Delete(barang.Id);
                Load();
                HasilMessage = $"✅ Barang {barang.Nama} dihapus";
                _notif.ShowSuccess(HasilMessage);
            }
            catch (InvalidOperationException ex)
            {
                HasilMessage = $"❌ Error: {ex.Message}";
            }
        }
    }
}
