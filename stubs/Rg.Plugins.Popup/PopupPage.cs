// Stand-in for Rg.Plugins.Popup: the base page of every popup. It is a plain ContentPage that
// lives on the global popup stack (PopupNavigation), not on Shell's navigation stack.
using System;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : ContentPage
    {
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty =
            BindableProperty.Create(nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        public static readonly BindableProperty AnimationProperty =
            BindableProperty.Create(nameof(Animation), typeof(IPopupAnimation), typeof(PopupPage), null);

        // Raised on a tap outside the popup's content.
        public event EventHandler BackgroundClicked;

        public bool CloseWhenBackgroundIsClicked
        {
            get { return (bool)GetValue(CloseWhenBackgroundIsClickedProperty); }
            set { SetValue(CloseWhenBackgroundIsClickedProperty, value); }
        }

        // How the popup shows and hides; kept as data, nothing is drawn here.
        public IPopupAnimation Animation
        {
            get { return (IPopupAnimation)GetValue(AnimationProperty); }
            set { SetValue(AnimationProperty, value); }
        }

        // Called by a host or a test in place of a finger tapping outside the content: raises
        // BackgroundClicked and, when CloseWhenBackgroundIsClicked is set, closes this popup.
        // The task completes once the popup is off the stack.
        public async Task SendBackgroundClickAsync()
        {
            BackgroundClicked?.Invoke(this, EventArgs.Empty);

            if (CloseWhenBackgroundIsClicked)
            {
                await PopupNavigation.Instance.RemovePageAsync(this);
            }
        }
    }
}
