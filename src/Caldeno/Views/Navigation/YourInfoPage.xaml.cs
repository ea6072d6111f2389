/*
 * Builds a profile screen that binds to a new YourInfoViewModel and passes appearance and
 * disappearance on to it. The main grid picks a recipe or tip template per item through a
 * selector. Two bindable lists share rows built in code. Each row binds to the item's Padding,
 * IsSelected and Name, and sends its taps to commands on the page's view model with the item as
 * the parameter. Styles and fonts come from page resources first, then from application resources.
 */
using Caldeno.Models;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation.Templates;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LanbeLia;
using LanbeLia.Helpers;
using LanbeLia.Services;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class YourInfoPage : ContentPage
    {
        /// <summary>
        /// Created once per page and reused by the selector for every recipe item.
        /// </summary>
        private readonly DataTemplate recipeGridItemTemplate = new DataTemplate(() => new RecipeGridYourInfoTemplateView());

        private readonly DataTemplate tipsItemTemplate = new DataTemplate(() => new TipsYourInfoTemplate());

        public YourInfoPage()
        {
            App.TabSelected = Tabs.Profile;
            InitializeComponent();
            // The grid and both lists exist only after InitializeComponent has run, so templates
            // are assigned after it.
            grid.ItemTemplate = new YourInfoTemplateSelector { Recipe = recipeGridItemTemplate, Tip = tipsItemTemplate };
            BindableLayout.SetItemTemplate(topsList1, CreateTopListItemTemplate());
            BindableLayout.SetItemTemplate(topsList2, CreateTopListItemTemplate());
            // The row templates bind to BindingContext on the page itself, so their tap commands
            // follow this view model rather than the row's item.
            BindingContext = new YourInfoViewModel();
        }
        protected override void OnAppearing()
        {
            AppMobileSettings.IsSearch = false;
            // Set here as well as in the constructor, so the tab is set again each time the page
            // comes back into view, not only when it is created.
            App.TabSelected = Tabs.Profile;
            base.OnAppearing();
            (this.BindingContext as YourInfoViewModel)?.OnAppearing();
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // The event is logged before the view model is told of the disappearance.
            FacebookManager.Instance.LogEvent("Pantalla-TuInfo");
            (this.BindingContext as YourInfoViewModel)?.OnDisappearing();
        }

        /// <summary>
        /// Each call returns a separate template, so each list gets its own instance with the same
        /// layout: the selection mark and name sit in column 0 and the delete label in column 1.
        /// </summary>
        private DataTemplate CreateTopListItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var itemGrid = new Grid
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.Start,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                // Row padding comes from the item, so each item can set its own spacing.
                itemGrid.SetBinding(Xamarin.Forms.Layout.PaddingProperty, "Padding");

                var selectGrid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Start,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(22) },
                        new ColumnDefinition { Width = GridLength.Star }
                    }
                };
                Grid.SetColumn(selectGrid, 0);

                var selectTap = new TapGestureRecognizer();
                // Inside a template the item is the binding context, so the page is given as the
                // source to reach its view model's command.
                selectTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnSelectTopList", source: this));
                // The "." path passes the whole item as the command parameter.
                selectTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                selectGrid.GestureRecognizers.Add(selectTap);

                var outerFrame = new Frame
                {
                    Style = (Style)FindResource("GenderFrameOuterStyle")
                };
                Grid.SetColumn(outerFrame, 0);
                selectGrid.Children.Add(outerFrame);

                var innerFrame = new Frame();
                Grid.SetColumn(innerFrame, 0);
                // Sits in the same cell as the outer frame and shows only while the item's
                // IsSelected is true.
                innerFrame.SetBinding(VisualElement.IsVisibleProperty, "IsSelected");
                innerFrame.Style = (Style)FindResource("GenderFrameInnerStyle");
                selectGrid.Children.Add(innerFrame);

                var nameLabel = new Label
                {
                    MaxLines = 1,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    FontSize = 15,
                    FontFamily = (string)FindResource("BarlowSemiboldFontFamily")
                };
                Grid.SetColumn(nameLabel, 1);
                // A Name of "vegan" is shown as "#vegan".
                nameLabel.SetBinding(Label.TextProperty, new Binding("Name", stringFormat: "#{0}"));

                // No base TextColor is set, so a value that matches neither trigger leaves the
                // Label's default color.
                var selectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = true
                };
                selectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.Black });
                nameLabel.Triggers.Add(selectedTrigger);

                var unselectedTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = new Binding("IsSelected"),
                    Value = false
                };
                unselectedTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = Color.FromHex("#797970") });
                nameLabel.Triggers.Add(unselectedTrigger);

                selectGrid.Children.Add(nameLabel);
                itemGrid.Children.Add(selectGrid);

                var deleteLabel = new Label
                {
                    Text = "X",
                    TextColor = Color.FromHex("#C30E2E"),
                    FontAttributes = FontAttributes.Bold,
                    VerticalOptions = LayoutOptions.Center
                };
                // This is column 1 of the row grid, right after the selection grid. The star
                // column 2 stays empty.
                Grid.SetColumn(deleteLabel, 1);

                var deleteTap = new TapGestureRecognizer();
                deleteTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("BindingContext.OnDeleteTopList", source: this));
                deleteTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, ".");
                deleteLabel.GestureRecognizers.Add(deleteTap);

                itemGrid.Children.Add(deleteLabel);

                return itemGrid;
            });
        }

        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // If neither dictionary holds the key, the application dictionary's indexer throws
            // instead of returning null.
            return Application.Current.Resources[key];
        }
    }
}
