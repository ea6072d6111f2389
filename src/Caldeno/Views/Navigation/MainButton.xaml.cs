/*
 * Sets up a content view whose binding context is a TabBarViewModel, handing it ButtonEffect as an
 * action so the model can trigger the press animation. The constructor also starts a main-thread
 * loop that shakes the view sideways and then waits fifteen seconds, repeating without end.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Sharpnado.Shades;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Color = Xamarin.Forms.Color;
using Caldeno.Resx;
using Caldeno.Services;
using Caldeno.ViewModels;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainButton : ContentView
    {
        public MainButton()
        {
            InitializeComponent();
            BindingContext = new TabBarViewModel()
            {
                ButtonEffect = new Action(ButtonEffect)
            };
            // The shake offsets shrink from 15 to 5 units, with each step taking 50 ms, so one
            // shake lasts about 300 ms before TranslationX is reset to 0.
            Device.BeginInvokeOnMainThread(async () =>
            {
                while (true) {
                    await this.TranslateTo(-15, 0, 50);
                    await this.TranslateTo(15, 0, 50);
                    await this.TranslateTo(-10, 0, 50);
                    await this.TranslateTo(10, 0, 50);
                    await this.TranslateTo(-5, 0, 50);
                    await this.TranslateTo(5, 0, 50);
                    this.TranslationX = 0;
                    await Task.Delay(TimeSpan.FromSeconds(15));
                }
            });
        }

        private async void ButtonEffect()
        {
            // Saves the current background and shades first so they can be restored after the
            // color flashes.
            var currentColor = frameButton.BackgroundColor;
            var currentShades = shadowButton.Shades;
            await frameButton.ScaleTo(0.95);
            shadowButton.Shades = currentShades;
            await frameButton.ChangeBackgroundColorTo(Color.DarkRed, 70, Easing.CubicOut);
            await frameButton.ChangeBackgroundColorTo(Color.Gray, 10, Easing.SinOut);
            await frameButton.ChangeBackgroundColorTo(currentColor, 50, Easing.SinOut);
            await frameButton.ScaleTo(1);
            currentShades.FirstOrDefault().Color = Color.Black;
            shadowButton.Shades = currentShades;
        }
    }
}
