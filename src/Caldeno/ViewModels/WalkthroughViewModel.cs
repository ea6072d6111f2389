/*
 * Supports a walkthrough screen with image sizes computed from the device's screen width in
 * device-independent units, a bindable Position, and a close command. Closing pops the page when
 * the user is logged in. Otherwise it fetches the user's tastes, pushes MisGustosPage when that
 * list is empty, and in every other case, errors included, calls App.LogIn.
 */
using LanbeLia.Helpers;
using LanbeLia.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Caldeno.ViewModels
{
    public class WalkthroughViewModel : BaseViewModel
    {
        private int _position;
        private float _image1size = 3.0344827f;

        public WalkthroughViewModel()
        {
            OnCloseCommand = new Command(ExecuteCloseCommand);
        }

        public double WidthScreen
        {
            // Pixel width divided by density gives device-independent units; for example, 1080 px
            // at density 3 gives 360, so Image1Width is 337.
            get { return DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density; }
        }

        public double Image1Width
        {
            get { return WidthScreen - 23; }
        }

        public double Image1Height
        {
            // The height is derived from the width and the fixed ratio in _image1size, so the
            // image keeps its proportions on any screen width.
            get { return Image1Width / _image1size; }
        }

        public Command OnCloseCommand { get; }

        public int Position
        {
            get { return _position; }
            set { SetProperty(ref _position, value); }
        }

        private async void ExecuteCloseCommand(object obj)
        {
            var isLogin = AppMobileSettings.IsLogin;
            if (isLogin)
            {
                await Shell.Current.Navigation.PopAsync();
                return;
            }

            IsBusy = true;
            try
            {
                var response = await SessionManager.Instance.GetMyTastes();

                if (response.IsSuccess)
                {
                    // Only a successful response with an empty Data list leads to MisGustosPage. A
                    // null Data makes the comparison false, so it falls through to login, as
                    // failed responses and exceptions do.
                    if (response.SuccessResponse?.Data?.Count == 0)
                    {
                        IsBusy = false;
                        await System.Threading.Tasks.Task.Delay(System.TimeSpan.FromSeconds(0.5));
                        await Shell.Current.Navigation.PushAsync(new Views.Navigation.MisGustosPage());
                        return;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            IsBusy = false;
            await App.LogIn();
        }
    }
}
