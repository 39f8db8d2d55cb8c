/*
 * Code-behind for a resource dictionary whose key handlers make Enter in a single-line TextBox
 * move focus to the next control, and make Escape close any window except MainWindow.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Lanlanex.WPF.Theme
{
    public partial class Styles : ResourceDictionary
    {
        public Styles()
        {
            InitializeComponent();
        }

        private void OnTextBoxEnterKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter)
                return;

            // Jangan Enter kalau multiline TextBox (karena Enter butuh newline)
            if (sender is TextBox tb && tb.AcceptsReturn)
                return;

            // Marking the event handled stops later routed handlers from acting on this Enter.
            e.Handled = true;

            // Move ke next focusable
            if (sender is FrameworkElement fe)
                fe.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        private void OnDialogPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Escape)
                return;

            // Jangan tutup MainWindow pakai Escape
            if (sender is MainWindow)
                return;

            e.Handled = true;

            // Escape is consumed even when the sender is not a Window, and then nothing closes.
            if (sender is Window w)
                w.Close();
        }
    }
}
