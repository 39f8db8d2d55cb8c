/*
 * Shows a login dialog where Enter in the password box and the login button both run TryLogin. On
 * success it stores the user in the static CurrentUser, loads that role's access rules before
 * handing the service to PermissionHelper, then closes with a true result.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Extensions.DependencyInjection;
using Lanlanex.WPF.Helpers;
using Lanlanex.WPF.Services;

namespace Lanlanex.WPF.Views
{
    public partial class LoginWindow : Window
    {
        public LoginWindow()
        {
            InitializeComponent();
            PasswordBox.KeyDown += (_, e) =>
            {
                if (e.Key == Key.Enter) TryLogin();
            };
        }

        private void OnLoginClick(object sender, RoutedEventArgs e) => TryLogin();

        private void TryLogin()
        {
            var u = UsernameBox.Text;
            var p = PasswordBox.Password;
            var user = App.Services.GetRequiredService<UserService>().Login(u, p);
            if (user != null) {
                UserService.CurrentUser = user;
                var aksesService = App.Services.GetRequiredService<AksesService>();
                aksesService.LoadForRole(user.Role);
                PermissionHelper.Service = aksesService;
                // Setting DialogResult closes a window opened with ShowDialog, and true tells the
                // caller that login succeeded.
                DialogResult = true;
                return;
            }
            // On failure the window stays open for another try.
            ErrorText.Text = "Username atau password salah";
        }

        private void OnCloseClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DialogResult = false;      // close dengan result false, bukan Close()
        }

        private void OnDrag(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is held, so the check guards it.
            if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
                DragMove();
        }
    }
}
