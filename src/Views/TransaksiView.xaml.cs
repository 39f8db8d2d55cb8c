using System.Windows.Controls;

namespace Lanlanex.WPF.Views;

// PLACEHOLDER: to be written.
public partial class TransaksiView : Page
{
    public TransaksiView()
    {
        InitializeComponent();
    }
}
