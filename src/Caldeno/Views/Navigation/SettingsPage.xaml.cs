/*
 * Settings screen that binds a settings view model, logs an analytics event each time it appears,
 * and swaps the sixth child of stLayout for a dashed red line whose length comes from the view
 * model's WidthLine.
 */
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SettingsPage : ContentPage
    {
		public SettingsPage()
		{
			InitializeComponent();
			// Uses the same flags as the defaults of the optional-parameter constructor.
			this.BindingContext = new ViewModels.SettingsViewModel(true, false);
		}

		public SettingsPage(bool hasMenuButton = true, bool hasBackButton = false)
        {
            InitializeComponent();
            this.BindingContext = new ViewModels.SettingsViewModel(hasMenuButton, hasBackButton);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            FacebookManager.Instance.LogEvent("Pantalla-Configuracion");

			SolidColorBrush brush = new SolidColorBrush(Color.FromHex("#C30E2E"));
			Line line = new Line()
			{
				Margin = new Thickness(0, 10),

				X1 = 0,
				X2 = (BindingContext as ViewModels.SettingsViewModel).WidthLine,

				StrokeDashArray = new DoubleCollection() { 2, 3.2 },
				StrokeDashOffset = 6,
				StrokeLineJoin = PenLineJoin.Round,
				StrokeLineCap = PenLineCap.Round,
				Stroke = brush,
				StrokeThickness = 3,
				HorizontalOptions = LayoutOptions.CenterAndExpand
			};
			// Replacing index 5 keeps one line in that slot across repeated appearances; stLayout
			// must hold at least six children or RemoveAt throws.
			this.stLayout.Children.RemoveAt(5);
			this.stLayout.Children.Insert(5, line);
        }
	}
}
