/*
 * A Xamarin.Forms view for one recipe tile. It exposes image, minutes, name, description and two
 * commands as bindable properties, so a page or data template can fill them by binding. Each plain
 * property reads and writes through its BindableProperty, so bound and code-set values share one
 * store. Whether the favourite icon shows comes from app settings, not from a binding.
 */
using Xamarin.Forms;

namespace Caldeno.Views.Navigation.Templates
{
    public partial class RecipeGridYourInfoTemplateView : ContentView
    {
        public RecipeGridYourInfoTemplateView()
        {
            // Builds the paired XAML layout, so it must run before any element declared there is
            // used.
            InitializeComponent();
        }

        #region Properties

        public static readonly BindableProperty ImageProperty
            = BindableProperty.Create(
                nameof(Image),
                typeof(string),
                typeof(RecipeTemplate),
                string.Empty,
                validateValue: null);

        /// <summary>
        /// Minutes is held as text with a default of "0" rather than empty, so callers format the
        /// number before setting it.
        /// </summary>
        public static readonly BindableProperty MinutesProperty
            = BindableProperty.Create(
                nameof(Minutes),
                typeof(string),
                typeof(RecipeTemplate),
                "0",
                validateValue: null);


        public static readonly BindableProperty NameProperty
            = BindableProperty.Create(
                nameof(Name),
                typeof(string),
                typeof(RecipeTemplate),
                string.Empty,
                validateValue: null);

        public static readonly BindableProperty DescriptionProperty
            = BindableProperty.Create(
                nameof(Description),
                typeof(string),
                typeof(RecipeTemplate),
                string.Empty,
                validateValue: null);

        /// <summary>
        /// Both commands default to null, so reading one before anything is bound returns null.
        /// </summary>
        public static readonly BindableProperty OnFavCommandProperty
           = BindableProperty.Create(
               nameof(OnFavCommand),
               typeof(Command),
               typeof(RecipeTemplate),
               null,
               validateValue: null);

        public static readonly BindableProperty OnShareCommandProperty
           = BindableProperty.Create(
               nameof(OnShareCommand),
               typeof(Command),
               typeof(RecipeTemplate),
               null,
               validateValue: null);

        /// <summary>
        /// Recomputed from the guest-user setting on every read and raises no change notification,
        /// so a binding sees a later login only when it reads the value again.
        /// </summary>
        public bool HasFavoriteIcon => !LanbeLia.Helpers.AppMobileSettings.IsGuestUser;

        /// <summary>
        /// Each wrapper casts the stored object back to its declared type, so a value of another
        /// type set through SetValue fails here on read.
        /// </summary>
        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        public string Minutes
        {
            get => (string)GetValue(MinutesProperty);
            set => SetValue(MinutesProperty, value);
        }


        public string Name
        {
            get => (string)GetValue(NameProperty);
            set => SetValue(NameProperty, value);
        }

        public string Description
        {
            get => (string)GetValue(DescriptionProperty);
            set => SetValue(DescriptionProperty, value);
        }

        public Command OnFavCommand
        {
            get => (Command)GetValue(OnFavCommandProperty);
            set => SetValue(OnFavCommandProperty, value);
        }

        public Command OnShareCommand
        {
            get => (Command)GetValue(OnShareCommandProperty);
            set => SetValue(OnShareCommandProperty, value);
        }

        #endregion Properties
    }
}
