// Stand-in for Sharpnado.MaterialFrame: MaterialFrame, a Frame with a material theme (e.g. an
// acrylic blur). Without renderers no blur is drawn; the theme and blur style are kept.
using Xamarin.Forms;

namespace Sharpnado.MaterialFrame
{
    public class MaterialFrame : Frame
    {
        public enum Theme
        {
            Light,
            Dark,
            Acrylic,
            AcrylicBlur
        }

        public enum BlurStyle
        {
            Light,
            ExtraLight,
            Dark
        }

        public static readonly BindableProperty MaterialThemeProperty =
            BindableProperty.Create(nameof(MaterialTheme), typeof(Theme), typeof(MaterialFrame), Theme.Light);

        public static readonly BindableProperty MaterialBlurStyleProperty =
            BindableProperty.Create(nameof(MaterialBlurStyle), typeof(BlurStyle), typeof(MaterialFrame), BlurStyle.Light);

        public Theme MaterialTheme
        {
            get { return (Theme)GetValue(MaterialThemeProperty); }
            set { SetValue(MaterialThemeProperty, value); }
        }

        // Used when MaterialTheme is AcrylicBlur.
        public BlurStyle MaterialBlurStyle
        {
            get { return (BlurStyle)GetValue(MaterialBlurStyleProperty); }
            set { SetValue(MaterialBlurStyleProperty, value); }
        }
    }
}
