/*
 * Exposes a recipe card's image, name, description, minutes, and favorite and share commands as
 * bindable properties, so callers can set them through data binding. Each property wrapper only
 * forwards to GetValue or SetValue on its BindableProperty. The favorite-icon flag is the
 * exception: it is computed from app settings and not stored.
 */
using LanbeLia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RecipeGridTemplate : ContentView
    {
        public RecipeGridTemplate()
        {
            // InitializeComponent builds the XAML-defined children and must run before any of them
            // are used.
            InitializeComponent();
        }

        /// <summary>
        /// This is a plain property, not a bindable one. It reads AppMobileSettings on each access
        /// and raises no change notification, so a binding keeps its first-read value until
        /// re-evaluated.
        /// </summary>
        public bool HasFavoriteIcon { get => !AppMobileSettings.IsGuestUser; }

        /// <summary>
        /// The default is an empty string rather than null, so reading Image before anything is
        /// bound yields empty text.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
    BindableProperty.Create(propertyName: "Image",
                            returnType: typeof(string),
                            declaringType: typeof(RecipeTemplate),
                            defaultValue: string.Empty);
        public string Image
        {
            get => (string)GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Minutes is stored as a string, not a number, and an unset card reads as "0".
        /// </summary>
        public static readonly BindableProperty MinutesProperty =
            BindableProperty.Create(propertyName: "Minutes",
                                    returnType: typeof(string),
                                    declaringType: typeof(RecipeTemplate),
                                    defaultValue: "0");

        public static readonly BindableProperty NameProperty =
    BindableProperty.Create(propertyName: "Name",
                            returnType: typeof(string),
                            declaringType: typeof(RecipeTemplate),
                            defaultValue: "");

        public static readonly BindableProperty DescriptionProperty =
BindableProperty.Create(propertyName: "Description",
                        returnType: typeof(string),
                        declaringType: typeof(RecipeTemplate),
                        defaultValue: "");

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

        /// <summary>
        /// The type is Command rather than ICommand, so an assigned value must be a Command or a
        /// subclass. The null default means nothing runs until a caller supplies one.
        /// </summary>
        public static readonly BindableProperty OnFavCommandProperty =
BindableProperty.Create(propertyName: "OnFavCommand",
                        returnType: typeof(Command),
                        declaringType: typeof(RecipeTemplate),
                        defaultValue: null);

        public Command OnFavCommand
        {
            get => (Command)GetValue(OnFavCommandProperty);
            set => SetValue(OnFavCommandProperty, value);
        }

        public static readonly BindableProperty OnShareCommandProperty =
BindableProperty.Create(propertyName: "OnShareCommand",
                        returnType: typeof(Command),
                        declaringType: typeof(RecipeTemplate),
                        defaultValue: null);

        public Command OnShareCommand
        {
            get => (Command)GetValue(OnShareCommandProperty);
            set => SetValue(OnShareCommandProperty, value);
        }
    }
}
