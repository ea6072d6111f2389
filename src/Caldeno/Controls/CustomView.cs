/*
 * Declares a Grid subclass that only stores gradient settings as bindable properties: a start
 * color, an end color and an orientation. All three bind two-way by default. They default to
 * Color.Default and Horizontal. The constructor is empty and nothing here draws anything, so the
 * values are only kept through GetValue and SetValue.
 */
using Xamarin.Forms;

namespace Caldeno.Controls
{
    /// <summary>
    /// Separate from Caldeno.Effects.Orientation; each namespace has its own copy.
    /// </summary>
    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public class CustomView : Grid
    {
        /// <summary>
        /// The property is registered under the name "StartColor", so XAML setters and bindings use
        /// StartColor, which matches the wrapper property below.
        /// </summary>
        public static readonly BindableProperty StarColorProperty = BindableProperty.Create(
                    "StartColor",
                    typeof(Color),
                    typeof(CustomView),
                    Color.Default,
                    BindingMode.TwoWay,
                    null,
                    null);

        public Color StartColor
        {
            get
            {
                return (Color)GetValue(StarColorProperty);
            }

            set
            {
                SetValue(StarColorProperty, value);
            }
        }

        public static readonly BindableProperty EndColorProperty = BindableProperty.Create(
                    "EndColor",
                    typeof(Color),
                    typeof(CustomView),
                    Color.Default,
                    BindingMode.TwoWay,
                    null,
                    null);

        public Color EndColor
        {
            get
            {
                return (Color)GetValue(EndColorProperty);
            }

            set
            {
                SetValue(EndColorProperty, value);
            }
        }

        /// <summary>
        /// Typed with the Orientation enum declared in this namespace, so a
        /// Caldeno.Effects.Orientation value cannot be assigned here without a cast.
        /// </summary>
        public static readonly BindableProperty GradientOrientationProperty = BindableProperty.Create(
                    "GradientOrientation",
                    typeof(Orientation),
                    typeof(CustomView),
                    Orientation.Horizontal,
                    BindingMode.TwoWay,
                    null,
                    null);

        public Orientation GradientOrientation
        {
            get
            {
                return (Orientation)GetValue(GradientOrientationProperty);
            }

            set
            {
                SetValue(GradientOrientationProperty, value);
            }
        }

        public CustomView()
        {
        }
    }
}
