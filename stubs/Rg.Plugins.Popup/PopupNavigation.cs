// Stand-in for Rg.Plugins.Popup: the one global popup stack. Pushing parents the popup to the
// application's main page and sends it Appearing; popping sends Disappearing and unparents it.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    public class PopupNavigation
    {
        private readonly List<PopupPage> _stack = new List<PopupPage>();
        private readonly object _gate = new object();

        public static PopupNavigation Instance { get; } = new PopupNavigation();

        // Bottom first, the top-most popup last.
        public IReadOnlyList<PopupPage> PopupStack
        {
            get
            {
                lock (_gate)
                {
                    return _stack.ToArray();
                }
            }
        }

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (_gate)
            {
                if (_stack.Contains(page))
                {
                    throw new InvalidOperationException("The popup is already on the popup stack.");
                }
                _stack.Add(page);
            }

            page.Parent = Application.Current?.MainPage;
            page.SendAppearing();
            // The animate flag is ignored and the returned task is already complete, whereas
            // Rg.Plugins.Popup awaits the popup's show animation.
            return Task.CompletedTask;
        }

        // Closes the top-most popup; does nothing when no popup is open.
        public Task PopAsync(bool animate = true)
        {
            PopupPage top = null;
            lock (_gate)
            {
                if (_stack.Count > 0)
                {
                    top = _stack[_stack.Count - 1];
                }
            }

            // On an empty stack Rg.Plugins.Popup throws IndexOutOfRangeException; this stub
            // returns a completed task instead.
            return top == null ? Task.CompletedTask : RemovePageAsync(top, animate);
        }

        // Closes every popup, top-most first.
        public async Task PopAllAsync(bool animate = true)
        {
            foreach (var page in Reverse(PopupStack))
            {
                await RemovePageAsync(page, animate);
            }
        }

        public Task RemovePageAsync(PopupPage page, bool animate = true)
        {
            if (page == null)
            {
                throw new ArgumentNullException(nameof(page));
            }

            lock (_gate)
            {
                if (!_stack.Remove(page))
                {
                    return Task.CompletedTask;
                }
            }

            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }

        private static IEnumerable<PopupPage> Reverse(IReadOnlyList<PopupPage> pages)
        {
            for (int i = pages.Count - 1; i >= 0; i--)
            {
                yield return pages[i];
            }
        }
    }
}
