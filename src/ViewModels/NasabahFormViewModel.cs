using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels
{
    /// <summary>
    /// Adds a customer, or edits the one given to LoadForEdit. OnSaved runs after a successful
    /// save.
    /// </summary>
    public partial class NasabahFormViewModel : ObservableObject
    {
        private readonly TambahNasabahService _tambah;
        private readonly EditNasabahService _edit;
        private readonly NotificationService _notif;
        // Null while the form holds a new customer.
        private string? _editId;

        public Action? OnSaved { get; set; }

        [ObservableProperty] private string _nama = string.Empty;
        [ObservableProperty] private string _nik = string.Empty;
        [ObservableProperty] private string _noTelepon = string.Empty;
        [ObservableProperty] private string _jalan = string.Empty;
        [ObservableProperty] private string _kelurahan = string.Empty;
        [ObservableProperty] private string _kecamatan = string.Empty;
        [ObservableProperty] private string _kota = string.Empty;
        [ObservableProperty] private string _provinsi = string.Empty;
        [ObservableProperty] private string _hasilMessage = string.Empty;
        [ObservableProperty] private bool _hasResult;

        public NasabahFormViewModel(TambahNasabahService tambah, EditNasabahService edit, NotificationService notif)
        {
            _tambah = tambah;
            _edit = edit;
            _notif = notif;
        }

        partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

        public void LoadForEdit(Nasabah n)
        {
            _editId = n.Id;
            Nama = n.Nama;
            Nik = n.Nik;
            NoTelepon = n.NoTelepon;
            Jalan = n.Alamat.Jalan;
            Kelurahan = n.Alamat.Kelurahan;
            Kecamatan = n.Alamat.Kecamatan;
            Kota = n.Alamat.Kota;
            Provinsi = n.Alamat.Provinsi;
        }

        [RelayCommand]
        private void Simpan()
        {
            var data = new Nasabah
            {
                Nama = Nama,
                Nik = Nik,
                NoTelepon = NoTelepon,
                Alamat = new Alamat { Jalan = Jalan, Kelurahan = Kelurahan, Kecamatan = Kecamatan, Kota = Kota, Provinsi = Provinsi }
            };
            try
            {
                // After the first save the form edits the stored customer, so saving again does
                // not add a second one.
                _editId = _editId == null ? _tambah.Execute(data).Id : _edit.Execute(_editId, data).Id;
                HasilMessage = $"✅ Nasabah {Nama} disimpan";
                _notif.ShowSuccess(HasilMessage);
                OnSaved?.Invoke();
            }
            catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
            {
                HasilMessage = $"❌ Error: {ex.Message}";
            }
            // NIK is the only UNIQUE column of NasabahEntity, so a constraint failure means the NIK
            // is taken.
            catch (SqliteException ex) when (ex.SqliteErrorCode == 19)
            {
                HasilMessage = $"❌ Error: NIK {Nik} sudah terdaftar";
            }
        }
    }
}
