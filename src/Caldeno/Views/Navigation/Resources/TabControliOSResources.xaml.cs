/*
 * Builds, in code, a resource dictionary for an iOS-style tab control: colors, sizes, an icon font
 * family, Grid, Label and Image styles, converters that pick a style from a boolean, a tab item
 * data template and a class-named TabControl style. InitializeComponent adds the entries in order,
 * and later styles and converters read earlier entries through the indexer, so each entry must be
 * added before anything that reads it. The tab item template is built only when a tab asks for it,
 * by TabItemTemplateLoader, which resolves keys from this dictionary or the application's
 * resources.
 */
using System.Collections.Generic;
using UXDivers.Artina.Shared;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Caldeno.Views.Navigation.Resources
{
    public partial class TabControliOSResources : ResourceDictionary
    {
        public TabControliOSResources()
        {
            InitializeComponent();
        }

        
        /// <summary>
        /// Setter values are read from the dictionary once, while it is being built, so replacing a
        /// color or size entry afterwards does not change styles that already copied it.
        /// </summary>
        private void InitializeComponent() {
            OnPlatform<bool> showAnimateTransition = new OnPlatform<bool>();
            showAnimateTransition.iOS = true;
            showAnimateTransition.Android = true;
            Add("ShowAnimateTransition", showAnimateTransition);
            Add("iOSTabStripBackgroundColor", new Color(0.9764705896377563, 0.9764705896377563, 0.9764705896377563, 0.9019607901573181));
            Add("iOSTabContentBackgroundColor", new Color(0.9607843160629272, 0.9607843160629272, 0.9607843160629272, 1d));
            Add("iOSTabItemDefaultStateBackgroundColor", Color.Transparent);
            Add("iOSTabItemDefaultStateTextColor", new Color(0.5921568870544434, 0.5921568870544434, 0.5921568870544434, 1d));
            Add("iOSTabItemActiveStateBackgroundColor", new Color(0d, 0.47843137383461, 1d, 1d));
            Add("iOSTabItemActiveStateTextColor", new Color(0d, 0.47843137383461, 1d, 1d));
            Add("iOSTabItemBadgeBackgroundColor", Color.Red);
            Add("iOSTabItemBadgeTextColor", Color.White);
            Add("iOSTabItemTextFontSize", 10d);
            Add("iOSTabItemIconWidthRequest", 25d);
            Add("iOSTabItemIconHeightRequest", 25d);
            Add("iOSTabItemIconTextFontSize", 25d);
            Add("iOSTabIndicatorHeightRequest", 0d);
            Add("iOSTabStripIconAndTextHeightRequest", 52d);
            Add("iOSTabStripIconsHeightRequest", 52d);
            OnPlatform<string> iconsFontFamily = new OnPlatform<string>();
            iconsFontFamily.Android = "grialshapes.ttf#grialshapes";
            iconsFontFamily.iOS = "grialshapes";
            Add("iOSTabControlIconsFontFamily", iconsFontFamily);

            Style tabStripBaseStyle = new Style(typeof(Grid));
            tabStripBaseStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["iOSTabStripBackgroundColor"] });
            tabStripBaseStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = this["iOSTabStripIconsHeightRequest"] });
            Add("iOSTabStripBaseStyle", tabStripBaseStyle);

            Style tabStripStyle = new Style(typeof(Grid));
            tabStripStyle.BaseResourceKey = "iOSTabStripBaseStyle";
            tabStripStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = this["iOSTabStripIconsHeightRequest"] });
            tabStripStyle.Setters.Add(new Setter { Property = Layout.PaddingProperty, Value = new Thickness(0d) });
            tabStripStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            Add("iOSTabStripStyle", tabStripStyle);

            Style tabContentStyle = new Style(typeof(Grid));
            tabContentStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 320d });
            tabContentStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["iOSTabContentBackgroundColor"] });
            Add("iOSTabContentStyle", tabContentStyle);

            Style tabStripIconAndTextStyle = new Style(typeof(Grid));
            tabStripIconAndTextStyle.BaseResourceKey = "iOSTabStripBaseStyle";
            tabStripIconAndTextStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = this["iOSTabStripIconAndTextHeightRequest"] });
            Add("iOSTabStripIconAndTextStyle", tabStripIconAndTextStyle);

            Style tabStripIconsStyle = new Style(typeof(Grid));
            tabStripIconsStyle.BaseResourceKey = "iOSTabStripBaseStyle";
            tabStripIconsStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = this["iOSTabStripIconsHeightRequest"] });
            Add("iOSTabStripIconsStyle", tabStripIconsStyle);

            Style tabItemStyle = new Style(typeof(Grid));
            tabItemStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = this["iOSTabItemDefaultStateBackgroundColor"] });
            tabItemStyle.Setters.Add(new Setter { Property = View.MarginProperty, Value = new Thickness(0d) });
            Add("iOSTabItemStyle", tabItemStyle);

            Style tabItemTextBaseStyle = new Style(typeof(Label));
            tabItemTextBaseStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.FillAndExpand });
            tabItemTextBaseStyle.Setters.Add(new Setter { Property = Label.HorizontalTextAlignmentProperty, Value = TextAlignment.Center });
            tabItemTextBaseStyle.Setters.Add(new Setter { Property = Label.VerticalTextAlignmentProperty, Value = TextAlignment.Center });
            tabItemTextBaseStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = this["iOSTabItemTextFontSize"] });
            Add("iOSTabItemTextBaseStyle", tabItemTextBaseStyle);

            Style tabItemTextDefaultStateStyle = new Style(typeof(Label));
            tabItemTextDefaultStateStyle.BaseResourceKey = "iOSTabItemTextBaseStyle";
            tabItemTextDefaultStateStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = this["iOSTabItemDefaultStateTextColor"] });
            tabItemTextDefaultStateStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = this["iOSTabItemTextFontSize"] });
            Add("iOSTabItemTextDefaultStateStyle", tabItemTextDefaultStateStyle);

            Style tabItemTextActiveStateStyle = new Style(typeof(Label));
            tabItemTextActiveStateStyle.BaseResourceKey = "iOSTabItemTextBaseStyle";
            tabItemTextActiveStateStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = this["iOSTabItemActiveStateTextColor"] });
            tabItemTextActiveStateStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = this["iOSTabItemTextFontSize"] });
            Add("iOSTabItemTextActiveStateStyle", tabItemTextActiveStateStyle);

            Style tabItemIconTextBaseStyle = new Style(typeof(Label));
            tabItemIconTextBaseStyle.BaseResourceKey = "iOSTabItemTextBaseStyle";
            tabItemIconTextBaseStyle.Setters.Add(new Setter { Property = Label.FontFamilyProperty, Value = this["iOSTabControlIconsFontFamily"] });
            tabItemIconTextBaseStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = this["iOSTabItemIconTextFontSize"] });
            tabItemIconTextBaseStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            tabItemIconTextBaseStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            tabItemIconTextBaseStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = this["iOSTabItemIconWidthRequest"] });
            tabItemIconTextBaseStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = this["iOSTabItemIconHeightRequest"] });
            Add("iOSTabItemIconTextBaseStyle", tabItemIconTextBaseStyle);

            Style tabItemIconTextDefaultStateStyle = new Style(typeof(Label));
            tabItemIconTextDefaultStateStyle.BaseResourceKey = "iOSTabItemIconTextBaseStyle";
            tabItemIconTextDefaultStateStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = this["iOSTabItemDefaultStateTextColor"] });
            Add("iOSTabItemIconTextDefaultStateStyle", tabItemIconTextDefaultStateStyle);

            Style tabItemIconTextActiveStateStyle = new Style(typeof(Label));
            tabItemIconTextActiveStateStyle.BaseResourceKey = "iOSTabItemIconTextBaseStyle";
            tabItemIconTextActiveStateStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = this["iOSTabItemActiveStateTextColor"] });
            Add("iOSTabItemIconTextActiveStateStyle", tabItemIconTextActiveStateStyle);

            Style tabItemIconImageBaseStyle = new Style(typeof(Image));
            tabItemIconImageBaseStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center });
            tabItemIconImageBaseStyle.Setters.Add(new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.Center });
            tabItemIconImageBaseStyle.Setters.Add(new Setter { Property = VisualElement.WidthRequestProperty, Value = this["iOSTabItemIconWidthRequest"] });
            tabItemIconImageBaseStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = this["iOSTabItemIconHeightRequest"] });
            Add("iOSTabItemIconImageBaseStyle", tabItemIconImageBaseStyle);

            Style tabItemIconImageDefaultStateStyle = new Style(typeof(Image));
            tabItemIconImageDefaultStateStyle.BaseResourceKey = "iOSTabItemIconImageBaseStyle";
            tabItemIconImageDefaultStateStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            Add("iOSTabItemIconImageDefaultStateStyle", tabItemIconImageDefaultStateStyle);

            Style tabItemIconImageActiveStateStyle = new Style(typeof(Image));
            tabItemIconImageActiveStateStyle.BaseResourceKey = "iOSTabItemIconImageBaseStyle";
            tabItemIconImageActiveStateStyle.Setters.Add(new Setter { Property = VisualElement.OpacityProperty, Value = 1d });
            Add("iOSTabItemIconImageActiveStateStyle", tabItemIconImageActiveStateStyle);

            Add("IsNotNullConverter", new IsNotNullConverter());
            Add("iOSInvertBoolConverter", new NegateBooleanConverter());

            BooleanToObjectConverter<Style> textStateStyleConverter = new BooleanToObjectConverter<Style>();
            textStateStyleConverter.FalseValue = (Style)this["iOSTabItemTextDefaultStateStyle"];
            textStateStyleConverter.TrueValue = (Style)this["iOSTabItemTextActiveStateStyle"];
            Add("iOSTabItemTextStateStyleConverter", textStateStyleConverter);

            BooleanToObjectConverter<Style> textStateNoIconStyleConverter = new BooleanToObjectConverter<Style>();
            textStateNoIconStyleConverter.FalseValue = (Style)this["iOSTabItemIconTextDefaultStateStyle"];
            textStateNoIconStyleConverter.TrueValue = (Style)this["iOSTabItemIconTextActiveStateStyle"];
            Add("iOSTabItemTextStateNoIconStyleConverter", textStateNoIconStyleConverter);

            BooleanToObjectConverter<Style> iconTextStateStyleConverter = new BooleanToObjectConverter<Style>();
            iconTextStateStyleConverter.FalseValue = (Style)this["iOSTabItemIconTextDefaultStateStyle"];
            iconTextStateStyleConverter.TrueValue = (Style)this["iOSTabItemIconTextActiveStateStyle"];
            Add("iOSTabItemIconTextStateStyleConverter", iconTextStateStyleConverter);

            DataTemplate tabItemTemplate = new DataTemplate();
            TabItemTemplateLoader tabItemTemplateLoader = new TabItemTemplateLoader();
            tabItemTemplateLoader.parentValues = new object[] { tabItemTemplate, this };
            tabItemTemplateLoader.root = this;
            ((IDataTemplate)tabItemTemplate).LoadTemplate = tabItemTemplateLoader.LoadDataTemplate;
            Add("iOSTabItemTemplate", tabItemTemplate);

            Style tabControlStyle = new Style(typeof(TabControl));
            tabControlStyle.Class = "iOSTabControlStyle";
            Trigger multipleDescriptionsTrigger = new Trigger(typeof(TabControl));
            multipleDescriptionsTrigger.Property = TabControl.SingleDescriptionTabsProperty;
            multipleDescriptionsTrigger.Value = "False";
            multipleDescriptionsTrigger.Setters.Add(new Setter { Property = TabControl.TabStripHeightRequestProperty, Value = 49d });
            tabControlStyle.Triggers.Add(multipleDescriptionsTrigger);
            Trigger singleDescriptionTrigger = new Trigger(typeof(TabControl));
            singleDescriptionTrigger.Property = TabControl.SingleDescriptionTabsProperty;
            singleDescriptionTrigger.Value = "True";
            singleDescriptionTrigger.Setters.Add(new Setter { Property = TabControl.TabStripHeightRequestProperty, Value = 49d });
            tabControlStyle.Triggers.Add(singleDescriptionTrigger);
            tabControlStyle.Setters.Add(new Setter { Property = TabControl.TabStripBackgroundColorProperty, Value = this["iOSTabStripBackgroundColor"] });
            tabControlStyle.Setters.Add(new Setter { Property = TabControl.TabStripItemBackgroundColorProperty, Value = this["iOSTabItemDefaultStateBackgroundColor"] });
            tabControlStyle.Setters.Add(new Setter { Property = TabControl.TabContentBackgroundColorProperty, Value = this["iOSTabContentBackgroundColor"] });
            tabControlStyle.Setters.Add(new Setter { Property = TabControl.TabTemplateProperty, Value = this["iOSTabItemTemplate"] });
            tabControlStyle.Setters.Add(new Setter { Property = TabControl.TabContentHeightRequestProperty, Value = 320 });
            tabControlStyle.Setters.Add(new Setter { Property = TabControl.AnimateTransitionProperty, Value = this["ShowAnimateTransition"] });
            Add(tabControlStyle);
        }

        /// <summary>
        /// Supplies the LoadTemplate delegate for the tab item DataTemplate, so each call returns a
        /// new view tree for one tab.
        /// </summary>
        private sealed class TabItemTemplateLoader
        {
            /// <summary>
            /// Searched in array order by FindResource; the DataTemplate entry is neither a
            /// ResourceDictionary nor a VisualElement, so only the dictionary entry can answer.
            /// </summary>
            internal object[] parentValues;
            internal TabControliOSResources root;

            /// <summary>
            /// Binds to the tab item's Icon, IconSelected, IsSelected, IconText, Text, HasText and
            /// BadgeText, so the binding context must expose those names.
            /// </summary>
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
                // Three rows: a fixed 1-unit separator row, a star row for the icon, icon text and
                // badge, and a fixed 11-unit caption row.
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
                layout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                layout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(11) });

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
                iconContainer.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("Icon", converter: (IValueConverter)FindResource("IsNotNullConverter")));

                var defaultIcon = new Image
                {
                    Margin = new Thickness(0, 0, 0, 0),
                };
                // The two images share one cell; the inverted binding here and the plain
                // IsSelected binding below mean exactly one of them is visible.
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
                Grid.SetRow(iconText, 1);
                Grid.SetColumn(iconText, 0);
                iconText.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IconText", converter: (IValueConverter)FindResource("IsNotNullConverter")));
                iconText.SetBinding(Label.TextProperty, new Binding("IconText"));
                // The converter maps true to the active style and false to the default style, so
                // selection changes the text color.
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
                // Dynamic resources, unlike the copied setter values, follow later replacement of
                // these two keys.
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
            /// Searches the parent values, then the application's resources. A missing key throws
            /// KeyNotFoundException, which makes the template fail to load.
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

                throw new KeyNotFoundException($"StaticResource not found for key {key}");
            }
        }
    }
}
