/*
 * Popup page bound to its own NotificationsViewModel, created with each page instance.
 */
using Rg.Plugins.Popup.Pages;

namespace Caldeno.Views.Navigation.Alerts
{
    public partial class NotifiationsPopupPage : PopupPage
    {
        public NotifiationsPopupPage()
        {
            InitializeComponent();
            // Set after InitializeComponent, so the elements built from XAML inherit this context.
            BindingContext = new ViewModels.NotificationsViewModel();
      
        }
    }
}
