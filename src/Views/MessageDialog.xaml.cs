/*
 * Shows modal message boxes through four static helpers, each building a private instance with its
 * own default title, icon character and background brush, then blocking in ShowDialog until a
 * button closes it. The constructor chooses between a Yes/No pair and a single OK button. Only the
 * Yes and No handlers write Result, and only Confirm reads it after the dialog closes.
 */
using System.Windows;
using System.Windows.Media;

namespace Lanlanex.WPF.Views;

public partial class MessageDialog : Window
{
    /// <summary>
    /// Stays false unless Yes is clicked, so closing the window any other way makes Confirm return
    /// false.
    /// </summary>
    public bool Result { get; private set; }

    private MessageDialog(string title, string message, string iconChar, Brush iconBg, bool showYesNo)
    {
        InitializeComponent();
        TitleText.Text = title;
        MessageText.Text = message;
        IconText.Text = iconChar;
        IconBorder.Background = iconBg;

        // showYesNo picks one button layout: Yes and No visible with OK collapsed, or the reverse.
        BtnYes.Visibility = showYesNo ? Visibility.Visible : Visibility.Collapsed;
        BtnNo.Visibility = showYesNo ? Visibility.Visible : Visibility.Collapsed;
        BtnOk.Visibility = showYesNo ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Konfirmasi dengan tombol Ya / Tidak</summary>
    public static bool Confirm(string message, string title = "Konfirmasi")
    {
        var dlg = new MessageDialog(title, message, "⚠",
            new SolidColorBrush(Color.FromRgb(0xFE, 0xBC, 0x2E)), showYesNo: true)
        {
            // The owner is whichever open window is currently active; if none is active, Owner
            // stays null and the dialog opens unowned.
            Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
        };
        dlg.ShowDialog();
        return dlg.Result;
    }

    /// <summary>Informasi dengan tombol OK</summary>
    public static void Info(string message, string title = "Informasi")
    {
        var dlg = new MessageDialog(title, message, "ℹ",
            new SolidColorBrush(Color.FromRgb(0x00, 0x61, 0xA4)), showYesNo: false)
        {
            Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
        };
        dlg.ShowDialog();
    }

    /// <summary>Error dengan tombol OK</summary>
    public static void Error(string message, string title = "Error")
    {
        var dlg = new MessageDialog(title, message, "✖",
            new SolidColorBrush(Color.FromRgb(0xBA, 0x1A, 0x1A)), showYesNo: false)
        {
            Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
        };
        dlg.ShowDialog();
    }

    /// <summary>Warning dengan tombol OK</summary>
    public static void Warning(string message, string title = "Peringatan")
    {
        var dlg = new MessageDialog(title, message, "⚠",
            new SolidColorBrush(Color.FromRgb(0xE6, 0x51, 0x00)), showYesNo: false)
        {
            Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive)
        };
        dlg.ShowDialog();
    }

    private void OnYesClick(object sender, RoutedEventArgs e)
    {
        Result = true;
        Close();
    }

    private void OnNoClick(object sender, RoutedEventArgs e)
    {
        Result = false;
        Close();
    }

    private void OnOkClick(object sender, RoutedEventArgs e)
    {
        // Leaves Result untouched, which is fine because Info, Error and Warning never read it.
        Close();
    }
}
