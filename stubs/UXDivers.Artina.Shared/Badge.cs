// Stand-in for UXDivers.Artina.Shared (Grial): Badge, a small coloured bubble with a count or
// short text. It is hidden while BadgeText is empty.
using Xamarin.Forms;

namespace UXDivers.Artina.Shared
{
    public class Badge : ContentView
    {
        public static readonly BindableProperty BadgeTextProperty =
            BindableProperty.Create(nameof(BadgeText), typeof(string), typeof(Badge), null,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).Update());

        public static readonly BindableProperty BadgeBackgroundColorProperty =
            BindableProperty.Create(nameof(BadgeBackgroundColor), typeof(Color), typeof(Badge), Color.Red,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).Update());

        public static readonly BindableProperty BadgeTextColorProperty =
            BindableProperty.Create(nameof(BadgeTextColor), typeof(Color), typeof(Badge), Color.White,
                propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).Update());

        private readonly Frame _bubble;
        private readonly Label _label;

        public Badge()
        {
            _label = new Label
            {
                FontSize = 12,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
            };
            _bubble = new Frame
            {
                Padding = new Thickness(6, 2),
                CornerRadius = 10,
                HasShadow = false,
                Content = _label,
            };
            Content = _bubble;
            Update();
        }

        public string BadgeText
        {
            get { return (string)GetValue(BadgeTextProperty); }
            set { SetValue(BadgeTextProperty, value); }
        }

        public Color BadgeBackgroundColor
        {
            get { return (Color)GetValue(BadgeBackgroundColorProperty); }
            set { SetValue(BadgeBackgroundColorProperty, value); }
        }

        public Color BadgeTextColor
        {
            get { return (Color)GetValue(BadgeTextColorProperty); }
            set { SetValue(BadgeTextColorProperty, value); }
        }

        private void Update()
        {
            if (_label == null)
            {
                return;
            }

            _label.Text = BadgeText;
            _label.TextColor = BadgeTextColor;
            _bubble.BackgroundColor = BadgeBackgroundColor;
            _bubble.IsVisible = !string.IsNullOrEmpty(BadgeText);
        }
    }
}
