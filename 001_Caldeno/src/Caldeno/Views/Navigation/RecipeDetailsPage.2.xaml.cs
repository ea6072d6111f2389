using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation
{
    public partial class RecipeDetailsPage : ContentPage
    {
        private sealed class TimelineItemTemplate {
            internal global::Caldeno.Views.Navigation.RecipeDetailsPage root;
            public TimelineItemTemplate() {
            }

            internal object LoadDataTemplate() {
                var timelineColor = new Color(0.7647058963775635, 0.054901961237192154, 0.18431372940540314, 1);

                // The page's resources take precedence over the application's. If neither defines
                // the key, fontFamily stays null and the label uses the platform default font.
                object fontFamily = null;
                if ((root == null || !root.Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily)) && Application.Current != null)
                    Application.Current.Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily);

                var grid = new Grid
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    RowSpacing = 0,
                    ColumnSpacing = 22,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(10) },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(3) },
                        new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { Height = new GridLength(20) },
                        new RowDefinition { Height = new GridLength(3) }
                    }
                };

                var dot = new Frame
                {
                    Margin = new Thickness(0),
                    Padding = new Thickness(0),
                    HeightRequest = 9,
                    WidthRequest = 9,
                    CornerRadius = 4.5f,
                    BackgroundColor = timelineColor,
                    HasShadow = false,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(dot, 0);
                Grid.SetRow(dot, 1);
                // Spanning rows 1–2 centres the 9×9 dot at y = 23, the same point where the half
                // lines end.
                Grid.SetRowSpan(dot, 2);
                grid.Children.Add(dot);

                var nameLabel = new Label
                {
                    MaxLines = 2,
                    TextColor = Color.White,
                    FontSize = 16,
                    FontFamily = fontFamily as string,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                // Binding paths Name, IsFirst and IsLast are resolved against each item's binding
                // context.
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 1);
                Grid.SetRowSpan(nameLabel, 2);
                grid.Children.Add(nameLabel);

                var fullLine = new BoxView
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    IsVisible = false,
                    WidthRequest = 1,
                    BackgroundColor = timelineColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The full-height line shows only when the entry is neither first nor last;
                // otherwise one of the half lines below takes its place.
                var middleTrigger = new MultiTrigger(typeof(BoxView));
                middleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsFirst"), Value = false });
                middleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsLast"), Value = false });
                middleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                fullLine.Triggers.Add(middleTrigger);
                Grid.SetColumn(fullLine, 0);
                Grid.SetRow(fullLine, 0);
                Grid.SetRowSpan(fullLine, 4);
                // The lines are added after the dot, so they draw over it. The 1-wide line
                // therefore crosses the 9-wide dot.
                grid.Children.Add(fullLine);

                var lowerLine = new BoxView
                {
                    Margin = new Thickness(0),
                    WidthRequest = 1,
                    BackgroundColor = timelineColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Fill
                };
                // Rows 2–3 run from the dot's centre (y = 23) to the bottom (y = 46), so the first
                // entry shows only the half of the line below its dot.
                lowerLine.SetBinding(VisualElement.IsVisibleProperty, "IsFirst");
                Grid.SetColumn(lowerLine, 0);
                Grid.SetRow(lowerLine, 2);
                Grid.SetRowSpan(lowerLine, 2);
                grid.Children.Add(lowerLine);

                var upperLine = new BoxView
                {
                    Margin = new Thickness(0),
                    WidthRequest = 1,
                    BackgroundColor = timelineColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                // Rows 0–1 run from the top (y = 0) to the dot's centre (y = 23), so the last
                // entry shows only the half above its dot. An entry that is both first and last
                // shows both halves, so its line spans the full height.
                upperLine.SetBinding(VisualElement.IsVisibleProperty, "IsLast");
                Grid.SetColumn(upperLine, 0);
                Grid.SetRow(upperLine, 0);
                Grid.SetRowSpan(upperLine, 2);
                grid.Children.Add(upperLine);

                return grid;
            }
        }
    }
}
