/*
 * Sizes a tip view from the main display: half the screen width, with a height proportional to it.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipTemplate : ContentView
    {
        private const double _imageSize = 1.1198630332946777;

        public TipTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Pixels divided by density give device-independent units, e.g. 1080 px at density 3 is
        /// 360, halved to 180.
        /// </summary>
        public double ItemWidth => DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 2;

        public double ItemHeight => ItemWidth / _imageSize;
    }
}
