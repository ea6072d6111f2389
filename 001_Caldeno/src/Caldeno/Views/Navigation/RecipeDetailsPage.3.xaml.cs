using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Caldeno.Models;
using FFImageLoading.Transformations;
using Caldeno.Views.Navigation.Templates;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipeDetailsPage : ContentPage
    {
        private DataTemplate CreateStepItemTemplate()
        {
            // The factory runs once per list item, so every item gets its own layout, spans and
            // bindings rather than sharing one instance.
            return new DataTemplate(() =>
            {
                var layout = new StackLayout
                {
                    Margin = new Thickness(0, 0, 0, 22),
                    Padding = new Thickness(0),
                    Orientation = StackOrientation.Vertical,
                    Spacing = 12,
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };

                // Number and description share one label so the description wraps under the number
                // as continuous text.
                var numberSpan = new Span
                {
                    TextColor = Color.FromRgb(26, 174, 89),
                    FontSize = 16,
                    FontFamily = FindResourceString("BarlowBoldFontFamily")
                };
                numberSpan.SetBinding(Span.TextProperty, new Binding("Number"));

                var descriptionSpan = new Span
                {
                    TextColor = Color.White,
                    FontSize = 16,
                    FontFamily = FindResourceString("BarlowRegularFontFamily")
                };
                // The leading space in the format separates the description from the step number,
                // since both spans render in one label with no gap of their own.
                descriptionSpan.SetBinding(Span.TextProperty, new Binding("Description", stringFormat: " {0}"));

                var formattedText = new FormattedString();
                formattedText.Spans.Add(numberSpan);
                formattedText.Spans.Add(descriptionSpan);

                var label = new Label
                {
                    FormattedText = formattedText
                };

                layout.Children.Add(label);
                return layout;
            });
        }

        private string FindResourceString(string key)
        {
            // Page resources are checked before application resources, so a page-level key
            // overrides an app-wide one; a value that is not a string comes back as null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as string;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as string;

            return null;
        }
	}
}
