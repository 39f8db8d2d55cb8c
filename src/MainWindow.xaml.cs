/*
 * Builds the application shell: a borderless window sized to the desktop work area, with a sidebar
 * of navigation radio buttons, a content frame, and a snackbar list of notifications. The
 * constructor hides the sidebar entries the current user's permissions deny. It then publishes a
 * static NavService over ContentFrame, which every page uses to switch views, and opens the
 * dashboard. A subscription to the shared NotificationService mirrors its message collection into
 * SnackbarHost. The custom title-bar buttons and sidebar drag replace the standard window chrome.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.ViewModels;
using Lanlanex.WPF.Views;

namespace Lanlanex.WPF;

public partial class MainWindow : Window
{
    /// <summary>
    /// Static so pages can reach navigation without a reference to the window; it is unset until a
    /// MainWindow has been constructed.
    /// </summary>
    public static NavigationService NavService { get; private set; } = null!;
    private readonly DashboardViewModel _dashVm;
    /// <summary>
    /// Starts true because the constructor fills the work area, so the first maximize click
    /// switches to the restored size.
    /// </summary>
    private bool _isMaximized = true;

    public MainWindow()
    {
        InitializeComponent();

        // The work area excludes the taskbar, so a "maximized" window never covers it.
        var work = SystemParameters.WorkArea;
        Left = work.Left;
        Top = work.Top;
        Width = work.Width;
        Height = work.Height;

        // Collapsed removes a button from the layout entirely, so the remaining entries close up
        // rather than leaving gaps.
        if (!PermissionHelper.CanAccessDashboard) NavDashboard.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessNasabah) NavNasabah.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessBarang) NavBarang.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessGadai) NavGadai.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessPinjaman) NavPinjaman.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessPembayaran) NavPembayaran.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessLelang) NavLelang.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessTransaksi) NavTransaksi.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessLaporan) NavLaporan.Visibility = Visibility.Collapsed;
        if (!PermissionHelper.CanAccessSettings) NavSettings.Visibility = Visibility.Collapsed;

        if (!PermissionHelper.CanAccessUsers)
            NavUsers.Visibility = Visibility.Collapsed;

        if (!PermissionHelper.CanManageUsers)
            NavHakAkses.Visibility = Visibility.Collapsed;

        // Must be assigned before NavigateToDashboard, which goes through NavService.
        NavService = new NavigationService(ContentFrame);

        NavigateToDashboard();

        var notif = App.Services.GetRequiredService<Services.NotificationService>();
        // Each change rebuilds the whole snackbar list from the current messages instead of
        // applying the individual add or remove.
        notif.Messages.CollectionChanged += (_, _) =>
        {
            // Invoke runs the rebuild on this window's UI thread, so a change raised from another
            // thread can still touch SnackbarHost.
            Dispatcher.Invoke(() =>
            {
                SnackbarHost.Items.Clear();
                foreach (var msg in notif.Messages)
                {
                    var n = new NotificationItem { Text = msg.Text, Type = msg.Type };
                    SnackbarHost.Items.Add(n);
                }
            });
        };

        _dashVm = App.Services.GetRequiredService<DashboardViewModel>();
    }

    private void NavigateToDashboard()
    {
        NavService.NavigateTo<DashboardView>();
    }

    /// <summary>
    /// Each sidebar button carries a string Tag naming its page; a tag not listed here does
    /// nothing.
    /// </summary>
    private void OnNavClick(object sender, RoutedEventArgs e)
    {
        if (sender is RadioButton btn && btn.Tag is string tag)
        {
            switch (tag)
            {
                case "dashboard":  NavService.NavigateTo<DashboardView>(); break;
                case "nasabah":    NavService.NavigateTo<NasabahListView>(); break;
                case "barang":     NavService.NavigateTo<BarangListView>(); break;
                case "gadai":      NavService.NavigateTo<GadaiListView>(); break;
                case "pinjaman":   NavService.NavigateTo<PinjamanListView>(); break;
                case "pembayaran": NavService.NavigateTo<PembayaranGabunganView>(); break;
                case "lelang":     NavService.NavigateTo<LelangListView>(); break;
                case "transaksi":  NavService.NavigateTo<TransaksiView>(); break;
                case "laporan":    NavService.NavigateTo<LaporanView>(); break;
                case "settings":   NavService.NavigateTo<SettingsView>(); break;
                case "users":      NavService.NavigateTo<Views.UsersView>(); break;
                case "hakakses":   NavService.NavigateTo<Views.HakAksesView>(); break;
            }
        }
    }

    private void OnCloseClick(object sender, MouseButtonEventArgs e)
    {
        Close();
    }

    private void OnMinimizeClick(object sender, MouseButtonEventArgs e)
    {
        WindowState = WindowState.Minimized;
    }

    /// <summary>
    /// Toggles between filling the work area and a fixed 1200×800 window. That window is centred on
    /// the primary screen, so on a 1920×1080 screen Left = (1920−1200)/2 = 360 and Top =
    /// (1080−800)/2 = 140.
    /// </summary>
    private void OnMaximizeClick(object sender, MouseButtonEventArgs e)
    {
        _isMaximized = !_isMaximized;
        if (_isMaximized)
        {
            var work = SystemParameters.WorkArea;
            Left = work.Left;
            Top = work.Top;
            Width = work.Width;
            Height = work.Height;
        }
        else
        {
            Width = 1200;
            Height = 800;
            Left = (SystemParameters.PrimaryScreenWidth - 1200) / 2;
            Top = (SystemParameters.PrimaryScreenHeight - 800) / 2;
        }
    }

    /// <summary>
    /// DragMove is only valid while the left button is down, hence the check.
    /// </summary>
    private void OnSidebarDrag(object sender, MouseButtonEventArgs e)
    {
        if (e.LeftButton == MouseButtonState.Pressed)
            DragMove();
    }
}

/// <summary>
/// Display copy of a notification message; Type defaults to "info" when not set.
/// </summary>
public class NotificationItem
{
    public string Text { get; set; } = "";
    public string Type { get; set; } = "info";
}
