using Xamarin.Forms;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;

namespace Caldeno.Views.Navigation
{
    public class RecipeDetailsPage : ContentPage
    {
        /// <summary>
        /// Builds one comment cell; every binding resolves against the comment item, except the
        /// command, which resolves against the page.
        /// </summary>
        internal static View CreateCommentView()
        {
            // Two columns: the auto-width avatar and the remaining width for name, date and text.
            var commentGrid = new Grid
            {
                Margin = new Thickness(0, 0, 0, 25),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 14,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            var avatar = new CachedImage
            {
                Margin = new Thickness(0, 5, 0, 0),
                BackgroundColor = Color.Transparent,
                Aspect = Aspect.AspectFit,
                LoadingPlaceholder = "tab_profile_sel",
                ErrorPlaceholder = "tab_profile_sel",
                HeightRequest = 40,
                WidthRequest = 40,
                DownsampleToViewSize = true,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // "UserAvatar" resolves against each comment item; the same placeholder is shown while
            // loading and on failure, so a missing avatar still shows an icon.
            avatar.SetBinding(CachedImage.SourceProperty, "UserAvatar");
            // The circle crop is applied after download; the border uses the same green as the
            // user name.
            avatar.Transformations.Add(new CircleTransformation { BorderSize = 30, BorderHexColor = "#1AAE59" });
            Grid.SetColumn(avatar, 0);
            commentGrid.Children.Add(avatar);

            // The middle star column sits between name and date, pushing the date to the right
            // edge; row 1 holds the comment text across all three columns.
            var bodyGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 5,
                ColumnSpacing = 5,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            Grid.SetColumn(bodyGrid, 1);

            var userNameLabel = new Label
            {
                TextColor = Color.FromHex("#1AAE59"),
                FontSize = 12,
                CharacterSpacing = 0.72,
                FontFamily = (string)Application.Current.Resources["BarlowBoldFontFamily"]
            };
            userNameLabel.SetBinding(Label.TextProperty, "UserName");
            Grid.SetRow(userNameLabel, 0);
            Grid.SetColumn(userNameLabel, 0);
            bodyGrid.Children.Add(userNameLabel);

            var dateLabel = new Label
            {
                TextColor = Color.FromHex("#797970"),
                FontSize = 12,
                FontFamily = (string)Application.Current.Resources["BarlowMediumFontFamily"]
            };
            dateLabel.SetBinding(Label.TextProperty, "DateTimeString");
            Grid.SetRow(dateLabel, 0);
            Grid.SetColumn(dateLabel, 2);
            bodyGrid.Children.Add(dateLabel);

            var textGrid = new Grid
            {
                Margin = new Thickness(0),
                Padding = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0,
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(textGrid, 1);
            Grid.SetColumn(textGrid, 0);
            Grid.SetColumnSpan(textGrid, 3);

            // MaxLines of -1 means no line limit, so the tail truncation only takes effect once
            // something else limits the line count.
            var commentLabel = new Label
            {
                TextColor = Color.Black,
                MaxLines = -1,
                LineBreakMode = LineBreakMode.TailTruncation,
                FontSize = 14,
                FontFamily = (string)Application.Current.Resources["BarlowRegularFontFamily"]
            };
            commentLabel.SetBinding(Label.TextProperty, "Text");
            Grid.SetColumn(commentLabel, 0);
            textGrid.Children.Add(commentLabel);

            // The top padding of 15 and end alignment push the arrow toward the bottom of the
            // comment text, beside its last lines.
            var showMoreButton = new ImageButton
            {
                Padding = new Thickness(5, 15, 0, 0),
                WidthRequest = 20,
                HeightRequest = 30,
                BackgroundColor = Color.Transparent,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetColumn(showMoreButton, 1);
            // The command lives on the page's view model, not on the comment item, so the binding
            // walks up to the enclosing Page and reads its BindingContext.
            showMoreButton.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.OnShowMoreCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
            // "." passes the comment item itself as the parameter, so the page command knows which
            // comment to expand or collapse.
            showMoreButton.SetBinding(ImageButton.CommandParameterProperty, ".");

            // The trigger compares against the string "True"; the bound bool is converted for
            // comparison, so each state needs its own trigger and any other value leaves the last
            // set source in place.
            var expandedTrigger = new DataTrigger(typeof(ImageButton))
            {
                Binding = new Binding("ShowAllText"),
                Value = "True"
            };
            expandedTrigger.Setters.Add(new Setter
            {
                Property = ImageButton.SourceProperty,
                Value = ImageSource.FromFile("icon_arrow_up_comment")
            });
            showMoreButton.Triggers.Add(expandedTrigger);

            // Together with the trigger above, this keeps the arrow in step with ShowAllText: up
            // when the comment is expanded, down when it is collapsed.
            var collapsedTrigger = new DataTrigger(typeof(ImageButton))
            {
                Binding = new Binding("ShowAllText"),
                Value = "False"
            };
            collapsedTrigger.Setters.Add(new Setter
            {
                Property = ImageButton.SourceProperty,
                Value = ImageSource.FromFile("icon_arrow_down_comment")
            });
            showMoreButton.Triggers.Add(collapsedTrigger);

            textGrid.Children.Add(showMoreButton);
            bodyGrid.Children.Add(textGrid);
            commentGrid.Children.Add(bodyGrid);

            return commentGrid;
        }
    }
}
