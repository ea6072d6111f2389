/*
 * Shows recipes for one tag by binding a view model built from that tag, and sends an analytics
 * event whenever the page appears.
 */
using Caldeno.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanbeLia.Services;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipesByTagPage : ContentPage
    {
        public RecipesByTagPage(string tag)
        {
            InitializeComponent();
            BindingContext = new RecipesByTagViewModel(tag);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Fires on every appearance, including when the user returns to this page, not just
            // the first time.
            FacebookManager.Instance.LogEvent("Pantalla-RecetasPorEtiqueta");
        }
    }
}
