using Xamarin.Forms;

namespace Caldeno.Views.Navigation
{
	public partial class RecipeDetailsPage : ContentPage
	{
		private DataTemplate CreateTagTemplate()
		{
			return new DataTemplate(() =>
			{
				var tagLabel = new Label
				{
					TextColor = Color.White,
					Margin = new Thickness(0),
					Padding = new Thickness(0),
					FontSize = 12,
					HorizontalOptions = LayoutOptions.Center,
					VerticalOptions = LayoutOptions.Center
				};
				tagLabel.SetBinding(Label.TextProperty, ".");

				object fontFamily;
				// Page resources are checked first, then application resources. If neither defines
				// the key, the label keeps the platform default font.
				if (Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily)
					|| (Application.Current != null && Application.Current.Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily)))
				{
					tagLabel.FontFamily = (string)fontFamily;
				}

				var tagFrame = new Frame
				{
					Margin = new Thickness(0),
					Padding = new Thickness(11, 0),
					HeightRequest = 26,
					CornerRadius = 13,
					BackgroundColor = Color.FromHex("#C30E2E"),
					HasShadow = false
				};

				var tapRecognizer = new TapGestureRecognizer();
				// Binds to the command on the nearest ancestor Page's BindingContext, because the
				// tag's own BindingContext is the tag item itself, not the page's view model.
				tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("BindingContext.OnTapTagCommand",
						source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
				// The tapped tag item itself is passed as the command argument.
				tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				tagFrame.GestureRecognizers.Add(tapRecognizer);

				tagFrame.Content = tagLabel;
				return tagFrame;
			});
		}
	}

}
