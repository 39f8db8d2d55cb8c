/*
 * Attached property that makes a TextBox select all of its text each time it gains focus.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanlanex.WPF.Helpers;

public static class TextBoxBehavior
{
    public static readonly DependencyProperty SelectAllOnFocusProperty =
        DependencyProperty.RegisterAttached(
            "SelectAllOnFocus",
            typeof(bool),
            typeof(TextBoxBehavior),
            new PropertyMetadata(false, OnSelectAllOnFocusChanged));

    public static bool GetSelectAllOnFocus(DependencyObject obj) => (bool)obj.GetValue(SelectAllOnFocusProperty);
    public static void SetSelectAllOnFocus(DependencyObject obj, bool value) => obj.SetValue(SelectAllOnFocusProperty, value);

    private static void OnSelectAllOnFocusChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox tb) return;

        if ((bool)e.NewValue)
        {
            tb.GotFocus += (_, _) =>
            {
                // SelectAll is queued on the dispatcher instead of being called directly, so it
                // runs after the current focus handling completes and is not overwritten by the
                // input that caused the focus.
                tb.Dispatcher.BeginInvoke(() => tb.SelectAll());
            };
        }
    }
}
