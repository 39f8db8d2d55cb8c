/*
 * A combined payment page that embeds a PembayaranView and a PinjamanBayarView in two frames,
 * creating both pages fresh on each Loaded event.
 */
using System.Windows.Controls;

namespace Lanlanex.WPF.Views;

public partial class PembayaranGabunganView : Page
{
    public PembayaranGabunganView()
    {
        InitializeComponent();
        Loaded += (_, _) =>
        {
            GadaiFrame.Content = new PembayaranView();
            PinjamanFrame.Content = new PinjamanBayarView();
        };
    }

    private void OnBackToDashboard(object sender, System.Windows.RoutedEventArgs e)
    {
        MainWindow.NavService.NavigateTo<DashboardView>();
    }
}
