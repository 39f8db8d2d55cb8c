using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.ViewModels
{
    /// <summary>
    /// Adds an item, or edits the one given to LoadForEdit; changed prices of a loaded item are
    /// recorded as a new appraisal by EditBarangService. OnSaved runs after a successful save.
    /// </summary>
    public partial class BarangFormViewModel : ObservableObject
    {
        private readonly TambahBarangService _tambah;
        private readonly EditBarangService _edit;
        private readonly NotificationService _notif;
        // Null while the form holds a new item.
        private string? _editId;

        public Action? OnSaved { get; set; }

        public KategoriBarang[] KategoriList { get; } = Enum.GetValues<KategoriBarang>();
        [ObservableProperty] private string _nama = string.Empty;
        [ObservableProperty] private KategoriBarang _kategori = KategoriBarang.LAINNYA;
        [ObservableProperty] private string _deskripsi = string.Empty;
        [ObservableProperty] private long _hargaPasar;
        [ObservableProperty] private long _hargaTaksir;
        [ObservableProperty] private string _kondisi = string.Empty;
        [ObservableProperty] private string _catatan = string.Empty;
        [ObservableProperty] private string _hasilMessage = string.Empty;
        [ObservableProperty] private bool _hasResult;

        public BarangFormViewModel(TambahBarangService tambah, EditBarangService edit, NotificationService notif)
        {
            _tambah = tambah;
            _edit = edit;
            _notif = notif;
        }

        partial void OnHasilMessageChanged(string value) => HasResult = !string.IsNullOrEmpty(value);

        public void LoadForEdit(Barang b)
        {
            _editId = b.Id;
            Nama = b.Nama;
            Kategori = b.Kategori;
            Deskripsi = b.Deskripsi;
            HargaPasar = b.NilaiTaksir.HargaPasar;
            HargaTaksir = b.NilaiTaksir.HargaTaksir;
            Kondisi = b.NilaiTaksir.Kondisi;
            Catatan = b.NilaiTaksir.Catatan;
        }

        [RelayCommand]
        private void Simpan()
        {
            var data = new Barang
            {
                Nama = Nama,
                Kategori = Kategori,
                Deskripsi = Deskripsi,
                NilaiTaksir = new NilaiTaksir { HargaPasar = HargaPasar, HargaTaksir = HargaTaksir, Kondisi = Kondisi, Catatan = Catatan }
            };
            try
            {
                // After the first save the form edits the stored item, so saving again does not
                // add a second one.
                _editId = _editId == null ? _tambah.Execute(data).Id : _edit.Execute(_editId, data).Id;
                HasilMessage = $"✅ Barang {Nama} disimpan";
                _notif.ShowSuccess(HasilMessage);
                OnSaved?.Invoke();
            }
            catch (Exception ex) when (ex is ArgumentException or InvalidOperationException)
            {
                HasilMessage = $"❌ Error: {ex.Message}";
            }
        }
    }
}
