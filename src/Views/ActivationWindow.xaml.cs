/*
 * Shows the licence state and lets the user enter a key to activate the application. The
 * constructor reads the stored licence and sets one status line: missing, expired, or trial days
 * left. A valid non-trial licence leaves the text as the markup defines it. A successful
 * activation closes the dialog with DialogResult true after a one-second pause. Closing it any
 * other way shuts the whole application down.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Services;
using Lanlanex.WPF.Services.Infrastructure;
using Lanlanex.WPF.Services.Infrastructure.Licensing;

namespace Lanlanex.WPF.Views;

public partial class ActivationWindow : Window
{
    private readonly AktivasiService _aktivasi;
    private readonly VolumeSerialReader _volumeReader;
    private readonly LisensiDao _lisensiDao;
    private readonly DateTimeUtil _dt;

    public ActivationWindow()
    {
        InitializeComponent();
        _aktivasi = App.Services.GetRequiredService<AktivasiService>();
        _volumeReader = App.Services.GetRequiredService<VolumeSerialReader>();
        _lisensiDao = App.Services.GetRequiredService<LisensiDao>();
        _dt = App.Services.GetRequiredService<DateTimeUtil>();

        var lic = _lisensiDao.Get();
        if (lic == null)
        {
            StatusInfo.Text = "⚠️ Aplikasi belum diaktivasi. Masukkan lisensi key.";
        }
        else if (lic.ExpiryDate <= _dt.Now())
        {
            var exp = DateTimeOffset.FromUnixTimeMilliseconds(lic.ExpiryDate).LocalDateTime;
            StatusInfo.Text = $"❌ Lisensi kedaluwarsa per {exp:dd/MM/yyyy}. Aktivasi ulang.";
        }
        else if (lic.IsTrial)
        {
            // 86,400,000 ms is one day; integer division truncates, so 1.9 days left shows as 1
            // and anything under a day shows 0.
            var hari = (int)((lic.ExpiryDate - _dt.Now()) / 86_400_000L);
            StatusInfo.Text = $"🔑 Trial berakhir dalam {hari} hari. Aktivasi sekarang!";
        }
    }

    private void OnActivateClick(object sender, RoutedEventArgs e)
    {
        var key = KeyInput.Text?.Trim();
        // Null or whitespace-only input becomes null or empty after Trim and is rejected before
        // calling the service.
        if (string.IsNullOrEmpty(key))
        {
            MessageText.Text = "Masukkan lisensi key";
            return;
        }

        try
        {
            var result = _aktivasi.Execute(key);
            if (result.Sukses)
            {
                MessageText.Text = "✅ Aktivasi berhasil!";
                MessageText.Foreground = System.Windows.Media.Brushes.Green;
                // Disabling the button stops a second activation during the one-second delay
                // before closing.
                ActivateBtn.IsEnabled = false;

                var timer = new System.Windows.Threading.DispatcherTimer
                {
                    Interval = TimeSpan.FromSeconds(1)
                };
                // The timer stops itself on the first tick so the close runs once. Setting
                // DialogResult requires the window to have been opened with ShowDialog.
                timer.Tick += (_, _) =>
                {
                    timer.Stop();
                    DialogResult = true;
                    Close();
                };
                timer.Start();
            }
            else
            {
                MessageText.Text = "❌ " + result.Pesan;
                MessageText.Foreground = System.Windows.Media.Brushes.Red;
            }
        }
        catch (Exception ex)
        {
            MessageText.Text = "❌ Error: " + ex.Message;
            MessageText.Foreground = System.Windows.Media.Brushes.Red;
        }
    }

    private void OnCloseClick(object sender, MouseButtonEventArgs e)
    {
        // Shuts the whole application down rather than just closing the dialog, so declining
        // activation exits the program.
        System.Windows.Application.Current.Shutdown();
    }

    private void OnTitleBarDrag(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
            DragMove();
    }
}
