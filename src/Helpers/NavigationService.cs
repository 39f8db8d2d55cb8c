/*
 * Navigates a WPF Frame by creating each page from its type with Activator, so every page type
 * needs a public parameterless constructor. A stack of visited page types backs GoBack, which
 * builds a fresh instance of the previous type rather than restoring the old page object. PushPage
 * shows an existing page without recording it on the stack.
 */
using System.Windows.Controls;

namespace Lanlanex.WPF.Helpers;

public class NavigationService
{
    private readonly Frame _frame;
    private readonly Stack<Type> _backStack = new();

    public NavigationService(Frame frame)
    {
        _frame = frame;
    }

    public void NavigateTo<TView>() where TView : Page
    {
        var page = (TView)Activator.CreateInstance(typeof(TView))!;
        _backStack.Push(typeof(TView));
        _frame.Navigate(page);
    }

    public void NavigateTo(Type pageType)
    {
        if (!typeof(Page).IsAssignableFrom(pageType))
            throw new ArgumentException("Type must be a Page", nameof(pageType));

        var page = (Page)Activator.CreateInstance(pageType)!;
        _backStack.Push(pageType);
        _frame.Navigate(page);
    }

    public void GoBack()
    {
        // The first entry is never popped, so going back from the first page does nothing.
        if (_backStack.Count > 1)
        {
            _backStack.Pop();
            var prevType = _backStack.Peek();
            var page = (Page)Activator.CreateInstance(prevType)!;
            _frame.Navigate(page);
        }
    }

    public bool CanGoBack => _backStack.Count > 1;

    public void PushPage(Page page)
    {
        _frame.Navigate(page);
    }
}
