using System.Collections.Generic;
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Resources
{
    public partial class TabControliOSResources : ResourceDictionary
    {
        private sealed partial class gr
        {
            internal object LoadDataTemplate()
            {
                var layout = new Grid
                {
                    Padding = new Thickness(0),
                    Margin = new Thickness(0),
                    ColumnSpacing = 0,
                    RowSpacing = 0,
                    Style = (Style)FindResource("iOSTabItemStyle"),
                };
                Grid.SetRow(layout, 0);
                Grid.SetColumn(layout, 0);
                // Row heights are 1, star and 11. The 1-unit top row holds the divider, and the
                // 11-unit bottom row holds the caption, so the icon, icon text and badge share
                // whatever height is left.
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(11) });

                // At 0.5 high the divider fills only half of its 1-unit row.
                var separator = new BoxView
                {
                    HeightRequest = 0.5,
                    BackgroundColor = Color.FromHex("#B3B3B3"),
                    Margin = new Thickness(0),
                };
                Grid.SetRow(separator, 0);
                layout.Children.Add(separator);

                var iconContainer = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                };
                Grid.SetRow(iconContainer, 1);
                // When Icon is null the whole icon area is hidden, so neither image shows whatever
                // IsSelected is.
                iconContainer.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Icon", converter: (IValueConverter)FindResource("IsNotNullConverter")));

                var defaultIcon = new Image
                {
                    Margin = new Thickness(0, 0, 0, 0),
                };
                // This image and the selected one below bind to IsSelected and its inverse, so
                // exactly one of them is visible at a time.
                defaultIcon.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsSelected", converter: (IValueConverter)FindResource("iOSInvertBoolConverter")));
                defaultIcon.Style = (Style)FindResource("iOSTabItemIconImageDefaultStateStyle");
                defaultIcon.SetBinding(Image.SourceProperty, new Binding("Icon"));
                iconContainer.Children.Add(defaultIcon);

                var selectedIcon = new Image
                {
                    Margin = new Thickness(0, 0, 0, 0),
                };
                selectedIcon.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsSelected"));
                selectedIcon.Style = (Style)FindResource("iOSTabItemIconImageActiveStateStyle");
                selectedIcon.SetBinding(Image.SourceProperty, new Binding("IconSelected"));
                iconContainer.Children.Add(selectedIcon);

                layout.Children.Add(iconContainer);

                var iconText = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                };
                // The text sits in the same cell as the icons and draws over them rather than
                // beside them.
                Grid.SetRow(iconText, 1);
                Grid.SetColumn(iconText, 0);
                iconText.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IconText", converter: (IValueConverter)FindResource("IsNotNullConverter")));
                iconText.SetBinding(Label.TextProperty, new Binding("IconText"));
                iconText.SetBinding(VisualElement.StyleProperty,
                    new Binding("IsSelected", BindingMode.TwoWay, (IValueConverter)FindResource("iOSTabItemIconTextStateStyleConverter")));
                layout.Children.Add(iconText);

                var caption = new Label
                {
                    VerticalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 0, 0),
                    TranslationY = -2,
                };
                Grid.SetRow(caption, 2);
                Grid.SetColumn(caption, 0);
                caption.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasText"));
                caption.SetBinding(VisualElement.StyleProperty,
                    new Binding("IsSelected", BindingMode.TwoWay, (IValueConverter)FindResource("iOSTabItemTextStateStyleConverter")));
                caption.SetBinding(Label.TextProperty, new Binding("Text"));
                layout.Children.Add(caption);

                var badge = new Badge
                {
                    Scale = 0.5,
                };
                Grid.SetRow(badge, 1);
                Grid.SetColumn(badge, 0);
                badge.SetBinding(Badge.BadgeTextProperty, new Binding("BadgeText"));
                // Dynamic resources, unlike the FindResource lookups, follow later changes to
                // these colour keys.
                badge.SetDynamicResource(Badge.BadgeBackgroundColorProperty, "iOSTabItemBadgeBackgroundColor");
                badge.SetDynamicResource(Badge.BadgeTextColorProperty, "iOSTabItemBadgeTextColor");
                badge.HorizontalOptions = LayoutOptions.Center;
                badge.VerticalOptions = LayoutOptions.Start;
                badge.TranslationX = 10;
                badge.TranslationY = -3;
                layout.Children.Add(badge);

                return layout;
            }

            /// <summary>
            /// Looks up a key the way StaticResource would: each entry in parentValues in order,
            /// the first match wins, then the application's resources. Values are read once at
            /// template creation, so later replacing a resource does not update tabs already built.
            /// </summary>
            private object FindResource(string key)
            {
                foreach (var parent in parentValues)
                {
                    var dictionary = parent as ResourceDictionary ?? (parent as VisualElement)?.Resources;
                    if (dictionary != null && dictionary.TryGetValue(key, out var value))
                        return value;
                }

                if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out var applicationValue))
                    return applicationValue;

                // Every key used by the template must exist somewhere in this chain, or building a
                // tab throws.
                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
