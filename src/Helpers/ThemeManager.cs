/*
 * Switches the app between light and dark colour dictionaries and remembers the choice in
 * lanlanex/theme.txt under the local application data folder. SetTheme records the theme, writes
 * the file, then replaces the merged dictionary whose source ends in Colors.xaml with the other
 * palette. LoadSavedTheme only reads the file back into CurrentTheme and does not touch resources,
 * so the caller must pass CurrentTheme to SetTheme to apply it.
 */
using System.Windows;
using System.IO;

namespace Lanlanex.WPF.Helpers;

public static class ThemeManager
{
    public const string LightTheme = "Light";
    public const string DarkTheme = "Dark";

    private static string _currentTheme = LightTheme;
    public static string CurrentTheme => _currentTheme;

    public static void ToggleTheme()
    {
        SetTheme(_currentTheme == LightTheme ? DarkTheme : LightTheme);
    }

    public static void SetTheme(string theme)
    {
        // Without a running Application, the theme is neither stored nor applied.
        if (Application.Current == null) return;

        _currentTheme = theme;

        // Simpan ke file
        var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        var settingsPath = Path.Combine(appData, "lanlanex", "theme.txt");
        Directory.CreateDirectory(Path.GetDirectoryName(settingsPath)!);
        // File errors here are not caught, unlike in LoadSavedTheme.
        File.WriteAllText(settingsPath, theme);

        // Update ResourceDictionary
        var merged = Application.Current.Resources.MergedDictionaries;
        for (int i = 0; i < merged.Count; i++)
        {
            var dict = merged[i];
            var source = dict.Source?.ToString() ?? "";
            // The final check also matches DarkColors.xaml, so whichever palette is loaded gets
            // found.
            if (source.EndsWith("/Theme/Colors.xaml") || source.EndsWith("\\Theme\\Colors.xaml") || source.EndsWith("Colors.xaml"))
            {
                // A source counts as dark whenever "Dark" appears anywhere in its path.
                var isDark = source.Contains(DarkTheme);
                var toDark = theme == DarkTheme;
                // An entry already in the wanted palette is skipped. Only the first mismatching
                // entry is replaced, and the method then returns.
                if (isDark != toDark)
                {
                    var newSource = toDark ? "/Theme/DarkColors.xaml" : "/Theme/Colors.xaml";
                    merged[i] = new ResourceDictionary { Source = new Uri(newSource, UriKind.Relative) };
                    return;
                }
            }
        }
    }

    public static void LoadSavedTheme()
    {
        try
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var settingsPath = Path.Combine(appData, "lanlanex", "theme.txt");
            if (File.Exists(settingsPath))
            {
                var saved = File.ReadAllText(settingsPath).Trim();
                // Any other content, or a read error caught below, leaves the Light default in
                // place.
                if (saved == DarkTheme || saved == LightTheme)
                    _currentTheme = saved;
            }
        }
        catch { }
    }
}
