using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Caldeno.Resx;
using Caldeno.Constants;
using Caldeno.Services;
using Caldeno.ViewModels;
using Caldeno.Views.Navigation;
using Xamarin.Essentials;
using Caldeno.Controls;
using Caldeno.Enums;

namespace Caldeno.Views.Navigation
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
    }
}
