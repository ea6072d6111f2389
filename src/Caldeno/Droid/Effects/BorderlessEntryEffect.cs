/*
 * Android effect that hides the native underline of an EditText-backed control while keeping the
 * Forms element's own background color. It also removes padding and aligns text left and
 * vertically centered. OnAttached does all the work once, and OnDetached restores nothing.
 */
using Android.Graphics;
using Android.Views;
using Caldeno.Droid.Effects;
using Xamarin.Forms.Platform.Android;

[assembly: Xamarin.Forms.ResolutionGroupName(Caldeno.Effects.ResolutionGroup.Company)]
[assembly: Xamarin.Forms.ExportEffect(typeof(BorderlessEntryEffect), nameof(Caldeno.Effects.BorderlessEntry))]
namespace Caldeno.Droid.Effects
{
    public class BorderlessEntryEffect : PlatformEffect
    {
        protected override void OnAttached()
        {
            // Transparent stays when the element is neither an Entry nor a Picker.
            Android.Graphics.Color colorBackground = Android.Graphics.Color.Transparent;
            Xamarin.Forms.Entry entry = Element as Xamarin.Forms.Entry;
            if (entry != null)
            {
                colorBackground = entry.BackgroundColor.ToAndroid();
            }
            else
            {
                Xamarin.Forms.Picker picker = Element as Xamarin.Forms.Picker;
                if (picker != null)
                {
                    colorBackground = picker.BackgroundColor.ToAndroid();
                }
            }

            Android.Widget.EditText editText = Control as Android.Widget.EditText;
            if (editText != null && Element != null)
            {
                // From Lollipop on, a transparent tint hides the underline and the element's color
                // is then set as the plain background. Earlier versions only get a transparent
                // SrcAtop filter over the existing drawable, so the element's color is not applied
                // there.
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Lollipop)
                {
                    editText.BackgroundTintList = Android.Content.Res.ColorStateList.ValueOf(Xamarin.Forms.Color.Transparent.ToAndroid());/* android:backgroundTint="@android:color/transparent"*/
                    editText.SetBackgroundColor(colorBackground);
                }
                else
                {
                    editText.Background.SetColorFilter(Xamarin.Forms.Color.Transparent.ToAndroid(), Android.Graphics.PorterDuff.Mode.SrcAtop);
                }
                editText.SetPadding(0, 0, 0, 0);
                editText.Gravity = Android.Views.GravityFlags.CenterVertical | Android.Views.GravityFlags.Left;
                // TextAlignment.Gravity makes the Gravity set above decide where the text sits.
                editText.TextAlignment = Android.Views.TextAlignment.Gravity;
            }
        }

        protected override void OnDetached()
        {

        }
    }
}
