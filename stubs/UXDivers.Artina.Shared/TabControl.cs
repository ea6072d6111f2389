// Stand-in for UXDivers.Artina.Shared (Grial): TabControl, with the bindable properties the iOS
// tab style sets. The app only uses it as a style target; it holds the values.
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    public class TabControl : ContentView
    {
        public static readonly BindableProperty SingleDescriptionTabsProperty =
            BindableProperty.Create(nameof(SingleDescriptionTabs), typeof(bool), typeof(TabControl), false);

        public static readonly BindableProperty TabStripHeightRequestProperty =
            BindableProperty.Create(nameof(TabStripHeightRequest), typeof(double), typeof(TabControl), -1d);

        public static readonly BindableProperty TabStripBackgroundColorProperty =
            BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabControl), Color.Default);

        public static readonly BindableProperty TabStripItemBackgroundColorProperty =
            BindableProperty.Create(nameof(TabStripItemBackgroundColor), typeof(Color), typeof(TabControl), Color.Default);

        public static readonly BindableProperty TabContentBackgroundColorProperty =
            BindableProperty.Create(nameof(TabContentBackgroundColor), typeof(Color), typeof(TabControl), Color.Default);

        public static readonly BindableProperty TabTemplateProperty =
            BindableProperty.Create(nameof(TabTemplate), typeof(DataTemplate), typeof(TabControl), null);

        public static readonly BindableProperty TabContentHeightRequestProperty =
            BindableProperty.Create(nameof(TabContentHeightRequest), typeof(double), typeof(TabControl), -1d);

        public static readonly BindableProperty AnimateTransitionProperty =
            BindableProperty.Create(nameof(AnimateTransition), typeof(bool), typeof(TabControl), true);

        public bool SingleDescriptionTabs
        {
            get { return (bool)GetValue(SingleDescriptionTabsProperty); }
            set { SetValue(SingleDescriptionTabsProperty, value); }
        }

        public double TabStripHeightRequest
        {
            get { return (double)GetValue(TabStripHeightRequestProperty); }
            set { SetValue(TabStripHeightRequestProperty, value); }
        }

        public Color TabStripBackgroundColor
        {
            get { return (Color)GetValue(TabStripBackgroundColorProperty); }
            set { SetValue(TabStripBackgroundColorProperty, value); }
        }

        public Color TabStripItemBackgroundColor
        {
            get { return (Color)GetValue(TabStripItemBackgroundColorProperty); }
            set { SetValue(TabStripItemBackgroundColorProperty, value); }
        }

        public Color TabContentBackgroundColor
        {
            get { return (Color)GetValue(TabContentBackgroundColorProperty); }
            set { SetValue(TabContentBackgroundColorProperty, value); }
        }

        // Template of one tab in the strip.
        public DataTemplate TabTemplate
        {
            get { return (DataTemplate)GetValue(TabTemplateProperty); }
            set { SetValue(TabTemplateProperty, value); }
        }

        public double TabContentHeightRequest
        {
            get { return (double)GetValue(TabContentHeightRequestProperty); }
            set { SetValue(TabContentHeightRequestProperty, value); }
        }

        public bool AnimateTransition
        {
            get { return (bool)GetValue(AnimateTransitionProperty); }
            set { SetValue(AnimateTransitionProperty, value); }
        }
    }
}
