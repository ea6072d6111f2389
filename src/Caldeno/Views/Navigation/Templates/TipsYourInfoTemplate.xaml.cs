/*
 * Compiled XAML view that sizes its items from half the main display width, deriving each item's
 * height from that width.
 */
using UXDivers.Artina.Shared.Tab;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using FFImageLoading.Forms;
using Xamarin.Essentials;

namespace Caldeno.Views.Navigation.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TipsYourInfoTemplate : ContentView
    {
        #region Properties
        private const double _imageSize = 1.1198630332946777;
        #endregion

        #region Constructor
        public TipsYourInfoTemplate()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Pixels over density gives device units; e.g. 1080 px at density 3 is 360, halved to 180,
        /// less 10 gives 170.
        /// </summary>
        public double ItemWidth => (DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density / 2) - 10;
        /// <summary>
        /// With width 170 this gives about 151.8, plus 20 is about 171.8.
        /// </summary>
        public double ItemHeight => (ItemWidth / _imageSize) + 20;
        #endregion        
    }
}
