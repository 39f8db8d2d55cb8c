/*
 * Displays an HTML string in a window styled as a centered white A4 sheet on a grey background,
 * scaled to fit the browser width. After the window loads, a style block is injected into the HTML
 * and the Browser control navigates to the result. A one-time LoadCompleted handler then compares
 * the browser width with the body's scroll width and sets a CSS zoom. The Print button runs the
 * document's Print command, and the custom title bar handles dragging and closing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Lanlanex.WPF.Views;

public partial class HtmlViewerWindow : Window
{
    private readonly string _originalHtml;

    public HtmlViewerWindow(string htmlContent, string title = "Nota")
    {
        InitializeComponent();
        _originalHtml = htmlContent;
        Title = title;

        // The Browser is only loaded once the window has loaded, so TitleText and the Browser
        // exist when this runs.
        Loaded += (_, _) =>
        {
            TitleText.Text = $"📄 {title}";

            // Wrap asli HTML dengan styling WYSIWYG print
            string wrapped = WrapInA4Paper(htmlContent);

            // Load wrapped HTML
            Browser.LoadCompleted += OnBrowserLoadCompleted;
            // The handler is attached before navigating so the completion event cannot be missed.
            Browser.NavigateToString(wrapped);
        };
    }

    private void OnBrowserLoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
    {
        // Lepas handler (hanya 1x)
        Browser.LoadCompleted -= OnBrowserLoadCompleted;

        // The document is reached through dynamic binding, so any failure in the member calls
        // below leaves the page at its default scale.
        try
        {
            // Get content document width
            dynamic doc = Browser.Document;
            if (doc != null)
            {
                dynamic body = doc.body;
                if (body != null)
                {
                    int contentWidth = (int)Browser.ActualWidth;
                    // Example: with a browser width of 800 and a body scroll width of 1000, scale
                    // is 80 − 2 = 78, and zoom becomes "0.78".
                    int bodyWidth = (int)body.scrollWidth;

                    if (bodyWidth > 0 && contentWidth > 0)
                    {
                        // Calculate zoom: fit content width
                        double scale = ((double)contentWidth / bodyWidth) * 100;
                        scale -= 2; // safety padding

                        // Scales outside the 5 to 500 percent range are ignored and the page keeps
                        // its natural size.
                        if (scale > 5 && scale < 500)
                        {
                            // Apply zoom via CSS zoom
                            body.style.zoom = (scale / 100).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }
            }
        }
        catch
        {
            // Silently fallback ke default
        }
    }

    /// <summary>
    /// Inject CSS untuk menengahkan dokumen dan set background A4 putih.
    /// </summary>
    private static string WrapInA4Paper(string html)
    {
        // Every rule uses !important so that it overrides the page's own styles; the print media
        // rules remove the shadow, margin and padding so the printed page does not show the
        // on-screen frame.
        const string cssStyle = @"
<style>
* { margin:0; padding:0; box-sizing:border-box; }
html {
    background-color: #E5E5E5 !important;
    min-height: 100% !important;
    height: 100% !important;
}
body {
    background: white !important;
    width: 210mm !important;
    min-height: 297mm !important;
    margin: 30px auto !important;
    padding: 25mm !important;
    box-shadow: 0 6px 24px rgba(0,0,0,0.12) !important;
}
@media print {
    html { background: white !important; }
    body { box-shadow: none !important; margin: 0 !important; padding: 0 !important; }
}
</style>
";

        // Inject CSS sebelum </head> atau setelah self-closing tag pertama
        int headIdx = html.IndexOf("</head>", System.StringComparison.OrdinalIgnoreCase);
        // Inserting right before </head> places these rules after the page's own head styles.
        if (headIdx >= 0)
        {
            return html.Insert(headIdx, cssStyle);
        }

        int slashClose = html.IndexOf("/>", System.StringComparison.OrdinalIgnoreCase);
        if (slashClose >= 0)
        {
            // The style goes directly after the first "/>" found anywhere in the string.
            return html.Insert(slashClose + 2, cssStyle);
        }

        // Fallback: sisipkan head sebelum <body>
        int bodyIdx = html.IndexOf("<body", System.StringComparison.OrdinalIgnoreCase);
        if (bodyIdx >= 0)
        {
            // For "<body>text</body>", this gives
            // "<head><style>…</style></head><body>text</body>".
            return html.Insert(bodyIdx, $"<head>{cssStyle}</head>");
        }

        // Last resort: wrap in html/head/body
        return $"<html><head>{cssStyle}</head><body>{html}</body></html>";
    }

    private void OnPrintClick(object sender, RoutedEventArgs e)
    {
        try
        {
            dynamic doc = Browser.Document;
            if (doc != null)
            {
                // If this call throws, the catch below suggests printing with Ctrl+P instead.
                doc.ExecCommand("Print", false, null);
            }
            else
            {
                MessageDialog.Info("Dokumen belum siap.", "Informasi");
            }
        }
        catch
        {
            MessageDialog.Info("Gunakan print browser (Ctrl+P).", "Informasi");
        }
    }

    private void OnCloseClick(object sender, System.Windows.Input.MouseButtonEventArgs e) => Close();

    private void OnTitleBarDrag(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
        // DragMove is called only while the left button is held down, because it throws otherwise.
        if (e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            DragMove();
    }
}
