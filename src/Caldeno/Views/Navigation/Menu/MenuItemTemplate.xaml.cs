/*
 * Adds a Selected flag to flyout and menu item types, and backs a compiled-XAML menu item view
 * that only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Menu
{
    public class FlyoutItemExtended : FlyoutItem
    {
        /// <summary>
        /// A plain auto-property rather than a bindable property, so setting it raises no change
        /// notification.
        /// </summary>
        public bool Selected { get; set; }
    
    }

    public class MenutItemExtended : MenuItem
    {
        public bool Selected { get; set; }
    }


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuItemTemplate : ContentView
    {
        public MenuItemTemplate()
        {
            InitializeComponent();
        }
    }
}
