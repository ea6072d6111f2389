/*
 * Android renderer that paints a CustomView with a two-color linear gradient background. Start
 * color, end color and orientation are cached on first attach and compared on each property
 * change, so the drawable is rebuilt only when one of them really differs. Both paths end in
 * UpdateGradientBackgroundColor, which creates a new GradientDrawable and sets it on the native
 * view.
 */
using Android.Content;
using Android.Graphics.Drawables;
using System.ComponentModel;
using Caldeno.Controls;
using Caldeno.Droid.Renderers;
using Xamarin.Forms.Platform.Android;
using XView = Xamarin.Forms.View;

[assembly: Xamarin.Forms.ExportRenderer(typeof(Caldeno.Controls.CustomView), typeof(CustomViewRenderer))]
namespace Caldeno.Droid.Renderers
{
    public class CustomViewRenderer : VisualElementRenderer<XView>
    {
        private Xamarin.Forms.Color _oldStartColor;
        private Xamarin.Forms.Color _oldEndColor;
        private Caldeno.Controls.Orientation _oldGradientOrientation;
        private GradientDrawable _gradient;

        public CustomViewRenderer(Context context) : base(context)
        {
        }

        protected override void OnElementChanged(ElementChangedEventArgs<XView> e)
        {
            base.OnElementChanged(e);

            // Returns early when an old element is being replaced or there is no element, so the
            // cache and gradient are set up only on first attach.
            if (e.OldElement != null || Element == null)
            {
                return;
            }

            if (e.OldElement == null)
            {
                if (e.NewElement != null)
                {
                    CustomView element = e.NewElement as CustomView;
                    if (element != null)
                    {
                        _oldStartColor = element.StartColor;
                        _oldEndColor = element.EndColor;
                        _oldGradientOrientation = element.GradientOrientation;
                    }
                }
            }

            UpdateGradientBackgroundColor();
        }

        protected override void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnElementPropertyChanged(sender, e);

            // Only these three properties affect the gradient; every other property change is left
            // to the base renderer.
            if (e.PropertyName == CustomView.StarColorProperty.PropertyName || e.PropertyName == CustomView.EndColorProperty.PropertyName || e.PropertyName == CustomView.GradientOrientationProperty.PropertyName)
            {
                CustomView element = Element as CustomView;
                if (element != null)
                {
                    // Each changed cached value is refreshed before the single redraw. For
                    // example, if only EndColor changed, the start and orientation checks stay
                    // false and one rebuild follows.
                    bool updateBorder = false;

                    if (_oldStartColor != element.StartColor)
                    {
                        _oldStartColor = element.StartColor;
                        updateBorder = true;
                    }

                    if (_oldEndColor != element.EndColor)
                    {
                        _oldEndColor = element.EndColor;
                        updateBorder = true;
                    }

                    if (_oldGradientOrientation != element.GradientOrientation)
                    {
                        _oldGradientOrientation = element.GradientOrientation;
                        updateBorder = true;
                    }

                    if (updateBorder)
                    {
                        UpdateGradientBackgroundColor();
                    }
                }
            }
        }

        private void UpdateGradientBackgroundColor()
        {
            // Nothing is drawn while the native view does not exist yet or the element is not a
            // CustomView.
            if (ViewGroup != null)
            {
                if (Element is CustomView view)
                {
                    int[] colors = new int[2];
                    colors[0] = view.StartColor.ToAndroid();
                    colors[1] = view.EndColor.ToAndroid();
                    // Horizontal runs StartColor to EndColor from left to right; any other
                    // orientation runs them from top to bottom.
                    _gradient = new GradientDrawable(view.GradientOrientation == Orientation.Horizontal ? GradientDrawable.Orientation.LeftRight : GradientDrawable.Orientation.TopBottom, colors);
                    ViewGroup.SetBackground(_gradient);
                }
            }
        }
    }
}
