using FFImageLoading.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipeDetailsPage : global::Xamarin.Forms.ContentPage
    {
        /// <summary>
        /// Builds each product tile in code: a fixed 106-unit picture row with the name in the row
        /// beneath it. The template's children bind to the product's Image and Name.
        /// </summary>
        private DataTemplate CreateProductTemplate()
        {
            // The factory runs once per tile, so every tile gets its own grid, image and spinner.
            return new DataTemplate(() =>
            {
                var grid = new Grid
                {
                    Margin = new Thickness(7, 0, 7, 0),
                    Padding = new Thickness(0),
                    RowSpacing = 7,
                    ColumnSpacing = 0,
                    WidthRequest = 106,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(106) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

                var productImage = new CachedImage
                {
                    StyleId = "productImage",
                    Aspect = Aspect.AspectFit,
                    BackgroundColor = Color.Transparent,
                    LoadingPlaceholder = "loading_placeholder_transparent",
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(productImage, 0);
                productImage.SetBinding(CachedImage.SourceProperty, "Image");
                grid.Children.Add(productImage);

                // Shares row 0 with the image, so the spinner is drawn over the picture. It is
                // added after the image, which puts it on top.
                var loadingIndicator = new ActivityIndicator
                {
                    IsRunning = true,
                    Color = Color.Black,
                    BindingContext = productImage,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(loadingIndicator, 0);
                // Binds to the CachedImage's IsLoading, because the BindingContext set above is
                // the image, not the product. The spinner shows only while that image loads.
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoading");
                grid.Children.Add(loadingIndicator);

                var nameLabel = new Label
                {
                    TextColor = Color.Black,
                    FontSize = 10,
                    FontFamily = (string)FindStaticResource("BarlowRegularFontFamily"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    VerticalTextAlignment = TextAlignment.Start
                };
                Grid.SetRow(nameLabel, 1);
                nameLabel.SetBinding(Label.TextProperty, "Name");
                grid.Children.Add(nameLabel);

                return grid;
            });
        }

        /// <summary>
        /// Looks in the page's own resources first, then in the application's. It returns null when
        /// neither has the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            object value;
            if (Resources != null && Resources.TryGetValue(key, out value))
                return value;
            if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
