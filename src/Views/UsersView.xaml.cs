using System.Windows.Controls;

namespace Lanlanex.WPF.Views;

// PLACEHOLDER: to be written.
public partial class UsersView : Page
{
    public UsersView()
    {
        InitializeComponent();
    }
}
