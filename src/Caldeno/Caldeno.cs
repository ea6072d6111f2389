/*
 * Defines three Shell classes and one ResourceDictionary class, each of which builds its content
 * from paired XAML through InitializeComponent. It also holds a set of string constants for
 * icon-font glyphs and a static theme switcher. SetTheme replaces the application's merged
 * resource dictionaries with a single theme dictionary picked by the Theme value, and
 * GrialDarkTheme is one of the dictionaries it can install. The XamlCompilation attribute makes
 * the shells' XAML compile at build time, so markup errors show up when building rather than when
 * the page is first created.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace Caldeno
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AppShellLogin : Xamarin.Forms.Shell
    {
        /// <summary>
        /// InitializeComponent is generated from the shell's XAML and builds its flyout items and
        /// routes. Without the call the shell would have no navigation content.
        /// </summary>
        public AppShellLogin()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Shell of a logged-in member: every section, in the flyout and by route.
    /// </summary>
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AppShell : Xamarin.Forms.Shell
    {
        /// <summary>
        /// Like the other shells, this one gets all of its sections from XAML in
        /// InitializeComponent. Adding or removing a section means editing that markup, not this
        /// constructor.
        /// </summary>
        public AppShell()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Shell of a guest: the sections a guest may open.
    /// </summary>
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AppShellGuest : Xamarin.Forms.Shell
    {
        /// <summary>
        /// The call below loads the guest shell's XAML. Which shell is shown is decided elsewhere,
        /// by whatever code assigns it as the application's main page.
        /// </summary>
        public AppShellGuest()
        {
            InitializeComponent();
        }
    }

    /// <summary>
    /// Every constant is a one-character string whose code point lies in the Unicode private-use
    /// range U+E000 to U+F8FF. These strings only draw as intended in a text element whose font
    /// maps those code points. Because they are const, their values are copied into calling code at
    /// compile time, so any caller in another assembly must be recompiled to pick up a changed
    /// value.
    /// </summary>
    public class GrialShapesFont
    {
        public const string AccountCircle = "\uE853";
        public const string ArrowDown = "\uE313";
        public const string ArrowLeft = "\uE314";
        public const string ArrowRight = "\uE315";
        public const string ArrowUp = "\uE316";
        public const string AttachFile = "\uE226";
        public const string Build = "\uE869";
        public const string BoldArrowDown = "\uE904";
        public const string BoldArrowLeft = "\uE90C";
        public const string BoldArrowRight = "\uE90D";
        public const string BoldArrowUp = "\uE90E";
        public const string CardAmericaExpress = "\uE90F";
        public const string CardGiftcard = "\uE8F6";
        public const string CardMastercard = "\uE911";
        public const string CardPaypal = "\uE912";
        public const string CardVisa = "\uE913";
        public const string Carousel = "\uE8EB";
        public const string Certificate = "\uE901";
        public const string ChatBubble = "\uE0CA";
        public const string Check = "\uE5CA";
        public const string CheckBox = "\uE834";
        public const string CheckCircle = "\uE86C";
        public const string Circle = "\uE902";
        public const string Close = "\uE5CD";
        public const string Code = "\uE86F";
        public const string ColorPalette = "\uE3B7";
        public const string Copy = "\uE14D";
        public const string Create = "\uE150";
        public const string CreditCard = "\uE870";
        public const string CurrentLandscape = "\uE0D3";
        public const string CurrentPortrait = "\uE0D4";
        public const string Cut = "\uE14E";
        public const string Dashboard = "\uE871";
        public const string DesktopMac = "\uE30B";
        public const string DesktopWindows = "\uE30C";
        public const string Email = "\uE0BE";
        public const string Error = "\uE910";
        public const string Event = "\uE878";
        public const string Eye = "\uE417";
        public const string Favorite = "\uE87D";
        public const string FavoriteBorder = "\uE87E";
        public const string FlashOn = "\uE3E7";
        public const string Folder = "\uE2C7";
        public const string FolderOpen = "\uE2C8";
        public const string Forum = "\uE926";
        public const string Group = "\uE7EF";
        public const string Help = "\uE887";
        public const string Hexagon = "\uE903";
        public const string Hourglass = "\uE88C";
        public const string InsertFile = "\uE24D";
        public const string InsertPhoto = "\uE251";
        public const string Label = "\uE892";
        public const string List = "\uE896";
        public const string LocalMovies = "\uE54D";
        public const string Lock = "\uE897";
        public const string LogoAndroid = "\uE859";
        public const string LogoApple = "\uE954";
        public const string LogoGrial = "\uE933";
        public const string LogoWindows = "\uE934";
        public const string Loop = "\uE028";
        public const string Menu = "\uE5D2";
        public const string Module = "\uE8F0";
        public const string Music = "\uE405";
        public const string Notifications = "\uE914";
        public const string OutlineCircle = "\uE905";
        public const string OutlineCircles = "\uE906";
        public const string OutlineThinCircle = "\uE907";
        public const string Paste = "\uE14F";
        public const string Person = "\uE7FD";
        public const string PhoneAndroid = "\uE324";
        public const string PhoneIphone = "\uE325";
        public const string PhotoCamera = "\uE412";
        public const string Place = "\uE55F";
        public const string Power = "\uE8AC";
        public const string Public = "\uE80B";
        public const string QueryBuilder = "\uE8AE";
        public const string RoundOutlineRectangle = "\uE908";
        public const string RoundRectangle = "\uE909";
        public const string RoundedRectangle = "\uE90A";
        public const string School = "\uE80C";
        public const string Search = "\uE8B6";
        public const string Send = "\uE163";
        public const string Settings = "\uE8B8";
        public const string SettingsApplications = "\uE8B9";
        public const string SettingsRestore = "\uE8BA";
        public const string Share = "\uE80D";
        public const string ShoppingCart = "\uE8CC";
        public const string SocialFacebook = "\uE93F";
        public const string SocialFacebookVariant = "\uE940";
        public const string SocialGooglePlus = "\uE941";
        public const string SocialInstagram = "\uE942";
        public const string SocialLinkedin = "\uE943";
        public const string SocialTwitter = "\uE944";
        public const string SocialVimeo = "\uE945";
        public const string SocialWhatsapp = "\uE946";
        public const string SocialYoutube = "\uE948";
        public const string SocialYoutubeVariant = "\uE947";
        public const string Star = "\uE838";
        public const string StarBorder = "\uE83A";
        public const string StarHalf = "\uE839";
        public const string Storage = "\uE1DB";
        public const string Tab = "\uE8D8";
        public const string TabletAndroid = "\uE330";
        public const string TabletMac = "\uE331";
        public const string Tasks = "\uE1DB";
        public const string Triangle = "\uE90B";
        public const string Tune = "\uE429";
        public const string Warning = "\uE915";
        public const string WebAsset = "\uE069";
        public const string Whatshot = "\uE029";
        public const string ZoomIn = "\uE8FF";
        public const string ZoomOut = "\uE900";
        public const string IpadStrokeDevice = "\uE916";
        public const string IphoneStrokeDevice = "\uE917";
        public const string AndroidPhoneStrokeDevice = "\uE918";
        public const string AndroidTabletStrokeDevice = "\uE919";
        public const string LogoLottie = "\uE91A";
        public const string LogoVisualStudio = "\uE91B";
        public const string LogoXamarinStudio = "\uE91C";
        public const string LogoUxdivers = "\uE91D";
    }

    /// <summary>
    /// Holds the theme switch as static code. It keeps no state of its own and works directly on
    /// Application.Current.Resources.
    /// </summary>
    public static class Settings
    {
        /// <summary>
        /// The work is queued on the UI thread with BeginInvokeOnMainThread, and the method returns
        /// before that work runs. Code that reads resources right after calling it can still see
        /// the old theme. Application.Current must exist by the time the queued action runs.
        /// </summary>
        public static void SetTheme(Theme theme)
        {
            // ReSharper disable once AccessToStaticMemberViaDerivedType
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing removes every merged dictionary, not only the previous theme. Any other
                // dictionary merged into the application resources is dropped too and is not added
                // back here. After this step exactly one dictionary remains.
                Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Clear();

                // The value picks the dictionary: Theme.Dark gives GrialDarkTheme, Enterprise
                // gives GrialEnterpriseTheme and Light gives GrialLightTheme. Any other value,
                // including an integer cast to Theme that matches no member, falls to the default
                // branch.
                switch (theme)
                {
                    case Theme.Dark:
                        // A new dictionary instance is built on each call, so switching back to a
                        // theme reloads its XAML. Resources referenced with DynamicResource pick
                        // up the new values.
                        Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new GrialDarkTheme());
                        break;
                    case Theme.Enterprise:
                        Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new GrialEnterpriseTheme());
                        break;
                    case Theme.Light:
                        Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new GrialLightTheme());
                        break;
                    default:
                        // The default branch installs MyAppTheme, so every Theme value ends with
                        // some dictionary merged and the resources are never left empty.
                        Xamarin.Forms.Application.Current.Resources.MergedDictionaries.Add(new MyAppTheme());
                        break;
                }
            });
        }
    }

    public partial class GrialDarkTheme : Xamarin.Forms.ResourceDictionary
    {
        /// <summary>
        /// Loads this dictionary's resources from its XAML. SetTheme creates a new instance through
        /// this constructor each time Theme.Dark is chosen.
        /// </summary>
        public GrialDarkTheme()
        {
            this.InitializeComponent();
        }
    }
}
