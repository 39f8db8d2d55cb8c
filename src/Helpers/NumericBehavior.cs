/*
 * Attached property that, once set true on a TextBox, shows a whole number with comma thousands
 * separators while the box is unfocused and strips the separators while it is being edited.
 * Formatting runs on Loaded and LostFocus, and unformatting runs on GotFocus.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace Lanlanex.WPF.Helpers;

public static class NumericBehavior
{
    public static readonly DependencyProperty IsNumericProperty =
        DependencyProperty.RegisterAttached(
            "IsNumeric",
            typeof(bool),
            typeof(NumericBehavior),
            new PropertyMetadata(false, OnIsNumericChanged));

    public static bool GetIsNumeric(DependencyObject obj) => (bool)obj.GetValue(IsNumericProperty);
    public static void SetIsNumeric(DependencyObject obj, bool value) => obj.SetValue(IsNumericProperty, value);

    private static void OnIsNumericChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is not TextBox tb) return;

        // Handlers are wired only when the new value is true; nothing here unhooks them.
        if ((bool)e.NewValue)
        {
            tb.Loaded += (_, _) => FormatText(tb);
            tb.LostFocus += (_, _) => FormatText(tb);
            tb.GotFocus += (_, _) => UnformatText(tb);
        }
    }

    private static void FormatText(TextBox tb)
    {
        // Commas are removed first so text that is already formatted parses again. Text that is
        // not a whole number within long's range, such as empty text or a decimal, is left as
        // typed.
        var raw = tb.Text?.Replace(",", "").Trim();
        if (long.TryParse(raw, out var val))
        {
            // The invariant culture always groups with commas, matching what UnformatText strips;
            // for example, 1234567 becomes 1,234,567.
            tb.Text = val.ToString("N0", CultureInfo.InvariantCulture);
        }
    }

    private static void UnformatText(TextBox tb)
    {
        tb.Text = tb.Text?.Replace(",", "").Trim();
    }
}
