/*
 * Builds the recipe detail screen and connects it to a RecipeDetailsViewModel made from either a
 * Recipe object or a recipe id. Each constructor gives the view model two callbacks, ScrollTop and
 * StopVideo, so it can scroll the page and halt playback without referencing the page's controls.
 * Page appearance and disappearance are forwarded to the view model, and leaving the page also
 * stops the video. The item templates for the six bindable lists are built in code rather than
 * XAML; each looks up its font family in the page's resources and then the application's. Taps on
 * tags, comments and related recipes bind to commands found on the ancestor Page's BindingContext,
 * so those commands must exist there under the bound names.
 */
using Caldeno.Models;
using Caldeno.ViewModels;
using LanbeLia.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using FFImageLoading.Transformations;
using Caldeno.Views.Navigation.Templates;
using FFImageLoading.Forms;
using DLToolkit.Forms.Controls;
using FFImageLoading.Svg.Forms;
using UXDivers.Artina.Shared.Tab;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipeDetailsPage : ContentPage
    {
        /// <summary>
        /// The two constructors differ only in the argument passed to the view model, so any wiring
        /// added to one must be added to the other.
        /// </summary>
        public RecipeDetailsPage(Recipe recipe = null)
        {
            // Must run first, because videoPlayer, scroll, video and the list controls are created
            // by the XAML, and the steps below would hit null fields without it.
            InitializeComponent();
            // The casts that follow depend on this assignment; they hand the view model the page's
            // ScrollTop and StopVideo methods as callbacks.
            BindingContext = new RecipeDetailsViewModel(recipe);

            (BindingContext as RecipeDetailsViewModel).ScrollTop = ScrollTop;
            (BindingContext as RecipeDetailsViewModel).StopVideo = StopVideo;
            // While the player is full screen the navigation bar is hidden, and it returns when
            // the player leaves full screen.
            videoPlayer.FullScreenStatusChanged += VideoPlayer_FullScreenStatusChanged;
            // Runs after InitializeComponent because it sets templates on the named lists.
            SetItemTemplates();
        }
        /// <summary>
        /// Takes a recipe id instead of a Recipe and otherwise wires the page exactly like the
        /// other constructor.
        /// </summary>
        public RecipeDetailsPage(string recipeid)
        {
            InitializeComponent();
            BindingContext = new RecipeDetailsViewModel(recipeid);

            (BindingContext as RecipeDetailsViewModel).ScrollTop = ScrollTop;
            (BindingContext as RecipeDetailsViewModel).StopVideo = StopVideo;
            videoPlayer.FullScreenStatusChanged += VideoPlayer_FullScreenStatusChanged;
            SetItemTemplates();
        }

        /// <summary>
        /// The null-conditional call skips the view model step if the binding context is not a
        /// RecipeDetailsViewModel. The screen-view event is still logged in that case.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as RecipeDetailsViewModel)?.OnAppearing();
            FacebookManager.Instance.LogEvent("Pantalla-DetalleReceta");
        }

        /// <summary>
        /// Stopping the player here keeps a video from playing on after the user navigates away.
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (BindingContext as RecipeDetailsViewModel)?.OnDisappearing();
            videoPlayer?.Stop();
        }

        /// <summary>
        /// This is async void because it is handed to the view model as a callback with no return
        /// value. The scroll is marshalled to the main thread so it can be called from any thread.
        /// Any exception is swallowed by the empty catch, so the caller gets no failure signal.
        /// </summary>
        async void ScrollTop()
        {
            try
            {
                await Device.InvokeOnMainThreadAsync(async () =>
                {
                    // Brings the top of the video element to the start of the scroll view, with
                    // animation.
                    await scroll.ScrollToAsync(video, ScrollToPosition.Start, true);
                });
            }
            catch
            {
            }
        }

        /// <summary>
        /// Callback given to the view model; the null check lets it run harmlessly if the player is
        /// gone.
        /// </summary>
        void StopVideo()
        {
            videoPlayer?.Stop();
        }

        /// <summary>
        /// A value of true means the player entered full screen, so the bar is hidden; false shows
        /// it again.
        /// </summary>
        void VideoPlayer_FullScreenStatusChanged(object sender, bool value)
        {
            NavigationPage.SetHasNavigationBar(this, !value);
        }

        void videoPlayer_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The lists' item templates are built in code.
        /// </summary>
        void SetItemTemplates()
        {
            // The timeline template is filled through the internal IDataTemplate.LoadTemplate hook
            // with the nested class's factory. It passes this page as root so font lookups can
            // start in the page's resources.
            var timelineTemplate = new DataTemplate();
            ((Xamarin.Forms.Internals.IDataTemplate)timelineTemplate).LoadTemplate = new TimelineItemTemplate { root = this }.LoadDataTemplate;
            BindableLayout.SetItemTemplate(ingredientsList, timelineTemplate);
            BindableLayout.SetItemTemplate(stepsList, CreateStepItemTemplate());
            BindableLayout.SetItemTemplate(productsList, CreateProductTemplate());
            BindableLayout.SetItemTemplate(tagsList, CreateTagTemplate());
            // Comments use the static factory directly, so that template reads only application
            // resources and never the page's.
            BindableLayout.SetItemTemplate(commentsList, new DataTemplate(CreateCommentView));
            BindableLayout.SetItemTemplate(relatedList, CreateRecipeItemTemplate());
        }

        /// <summary>
        /// Factory for one ingredient row drawn as a vertical timeline. Set root before the
        /// template is used; if root is null, only application resources are searched. Items must
        /// expose Name, IsFirst and IsLast.
        /// </summary>
        private sealed class TimelineItemTemplate {
            internal global::Caldeno.Views.Navigation.RecipeDetailsPage root;
            public TimelineItemTemplate() {
            }

            internal object LoadDataTemplate() {
                // This single colour is shared by the dot and all three connecting lines.
                var timelineColor = new Color(0.7647058963775635, 0.054901961237192154, 0.18431372940540314, 1);

                // Searches the page's resources first and falls back to the application's. If
                // neither has the key, or the value is not a string, the label gets a null
                // FontFamily and uses the default font.
                object fontFamily = null;
                if ((root == null || !root.Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily)) && Application.Current != null)
                    Application.Current.Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily);

                // The 10-unit first column holds the timeline graphics. The rows are 3, 20, 20 and
                // 3 units, 46 in total, so the dot and name span the two middle rows (40 units)
                // and the thin outer rows let the lines reach the row edges.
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

                // A 9×9 frame with corner radius 4.5, which is half its size, renders as a circle.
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
                Grid.SetRowSpan(dot, 2);
                grid.Children.Add(dot);

                // Spans the same two middle rows as the dot so the name stays vertically centred
                // beside it, wrapping to two lines at most.
                var nameLabel = new Label
                {
                    MaxLines = 2,
                    TextColor = Color.White,
                    FontSize = 16,
                    FontFamily = fontFamily as string,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                nameLabel.SetBinding(Label.TextProperty, "Name");
                Grid.SetColumn(nameLabel, 1);
                Grid.SetRow(nameLabel, 1);
                Grid.SetRowSpan(nameLabel, 2);
                grid.Children.Add(nameLabel);

                // Hidden by default and spanning all four rows. The MultiTrigger shows it only
                // when the item is neither first nor last, so middle items get one unbroken line
                // through the dot.
                var fullLine = new BoxView
                {
                    Margin = new Thickness(0, 0, 0, 0),
                    IsVisible = false,
                    WidthRequest = 1,
                    BackgroundColor = timelineColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Fill
                };
                var middleTrigger = new MultiTrigger(typeof(BoxView));
                middleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsFirst"), Value = false });
                middleTrigger.Conditions.Add(new BindingCondition { Binding = new Binding("IsLast"), Value = false });
                middleTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                fullLine.Triggers.Add(middleTrigger);
                Grid.SetColumn(fullLine, 0);
                Grid.SetRow(fullLine, 0);
                Grid.SetRowSpan(fullLine, 4);
                grid.Children.Add(fullLine);

                // Covers rows 2–3 and is shown when IsFirst is true, drawing the line from the dot
                // downward toward the next item.
                var lowerLine = new BoxView
                {
                    Margin = new Thickness(0),
                    WidthRequest = 1,
                    BackgroundColor = timelineColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Fill
                };
                lowerLine.SetBinding(VisualElement.IsVisibleProperty, "IsFirst");
                Grid.SetColumn(lowerLine, 0);
                Grid.SetRow(lowerLine, 2);
                Grid.SetRowSpan(lowerLine, 2);
                grid.Children.Add(lowerLine);

                // Covers rows 0–1 and is shown when IsLast is true, drawing the line from the
                // previous item down to the dot. For a one-item list both IsFirst and IsLast are
                // true, so the upper and lower halves together form a full line, while the middle
                // trigger stays off.
                var upperLine = new BoxView
                {
                    Margin = new Thickness(0),
                    WidthRequest = 1,
                    BackgroundColor = timelineColor,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                upperLine.SetBinding(VisualElement.IsVisibleProperty, "IsLast");
                Grid.SetColumn(upperLine, 0);
                Grid.SetRow(upperLine, 0);
                Grid.SetRowSpan(upperLine, 2);
                grid.Children.Add(upperLine);

                return grid;
            }
        }

        /// <summary>
        /// Renders each step as one label whose formatted text holds a green bold number followed
        /// by the white description. Keeping both in one Label makes them wrap as a single
        /// paragraph.
        /// </summary>
        private DataTemplate CreateStepItemTemplate()
        {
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
                // The format adds the separating space, so Number "3" and Description "Mix well"
                // render as "3 Mix well".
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

        /// <summary>
        /// Same lookup order as the timeline: page resources, then application resources. Returns
        /// null when the key is missing in both or the value is not a string, which leaves the
        /// default font.
        /// </summary>
        private string FindResourceString(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value as string;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                return value as string;

            return null;
        }

        /// <summary>
        /// Each product is a card 106 units wide. Its first row is 106 units high, giving a square
        /// image area, and the name fills the remaining row below it.
        /// </summary>
        private DataTemplate CreateProductTemplate()
        {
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

                // Its BindingContext is the image itself, so IsLoading binds to the CachedImage's
                // own loading state rather than to the product item. The spinner stays running and
                // only its visibility changes.
                var loadingIndicator = new ActivityIndicator
                {
                    IsRunning = true,
                    Color = Color.Black,
                    BindingContext = productImage,
                    HorizontalOptions = LayoutOptions.CenterAndExpand,
                    VerticalOptions = LayoutOptions.CenterAndExpand
                };
                Grid.SetRow(loadingIndicator, 0);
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
        /// Like FindResourceString, but it returns the raw object and leaves any conversion to the
        /// caller.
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

		/// <summary>
		/// Tag items are bound as plain values: the "." path shows the item itself as the label
		/// text and also passes it as the tap parameter.
		/// </summary>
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
				// Searches the page's resources and then the application's; the cast throws if the
				// found value is not a string.
				if (Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily)
					|| (Application.Current != null && Application.Current.Resources.TryGetValue("BarlowRegularFontFamily", out fontFamily)))
				{
					tagLabel.FontFamily = (string)fontFamily;
				}

				// A corner radius of 13 on a height of 26 gives each tag fully rounded pill ends.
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
				// The command is resolved on the nearest ancestor Page's BindingContext, because
				// the frame's own context is the tag value.
				tapRecognizer.SetBinding(TapGestureRecognizer.CommandProperty,
					new Binding("BindingContext.OnTapTagCommand",
						source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
				tapRecognizer.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
				tagFrame.GestureRecognizers.Add(tapRecognizer);

				tagFrame.Content = tagLabel;
				return tagFrame;
			});
		}

        /// <summary>
        /// Static, so it has no page resources and reads fonts straight from
        /// Application.Current.Resources by indexer. Application.Current must be set and the three
        /// font keys must exist when a comment is rendered.
        /// </summary>
        internal static View CreateCommentView()
        {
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
            avatar.SetBinding(CachedImage.SourceProperty, "UserAvatar");
            // Crops the avatar to a circle with a coloured border; the error placeholder keeps a
            // profile icon visible when the image fails to load.
            avatar.Transformations.Add(new CircleTransformation { BorderSize = 30, BorderHexColor = "#1AAE59" });
            Grid.SetColumn(avatar, 0);
            commentGrid.Children.Add(avatar);

            // In row 0 the user name sits in the left Auto column and the date in the right Auto
            // column, and the Star column between them pushes them apart. Row 1 holds the comment
            // text across all three columns.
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

            // The command comes from the ancestor Page's BindingContext with the comment item as
            // parameter. The arrow it shows is driven only by the triggers below.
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
            showMoreButton.SetBinding(ImageButton.CommandProperty,
                new Binding("BindingContext.OnShowMoreCommand",
                    source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
            showMoreButton.SetBinding(ImageButton.CommandParameterProperty, ".");

            // The button's Source is set only by these two triggers: an up arrow when ShowAllText
            // is true and a down arrow when it is false.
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

        /// <summary>
        /// Related recipes reuse the shared RecipeTemplate view. A tap sends the tapped item to
        /// OnRecipeTapCommand on the ancestor Page's BindingContext.
        /// </summary>
        private DataTemplate CreateRecipeItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var recipeTemplate = new RecipeTemplate();

                var tapGesture = new TapGestureRecognizer();
                tapGesture.SetBinding(
                    TapGestureRecognizer.CommandProperty,
                    new Binding(
                        "BindingContext.OnRecipeTapCommand",
                        source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(Page))));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

                recipeTemplate.GestureRecognizers.Add(tapGesture);
                return recipeTemplate;
            });
        }
    }
}
