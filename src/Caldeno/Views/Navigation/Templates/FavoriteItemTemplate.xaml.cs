/*
 * Defines a reusable Xamarin.Forms view for a favorite recipe item, exposing a recipe parameter
 * and two recipe-typed commands as bindable properties that a page or list can bind in XAML. Each
 * wrapper property reads and writes through GetValue and SetValue, so bindings and code share one
 * stored value.
 */
using Caldeno.Models;
using LanbeLia.Helpers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Caldeno.Views.Navigation.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FavoriteItemTemplate : ContentView
    {
        /// <summary>
        /// Starts as null and holds a Recipe; TwoWay mode lets a value set here flow back to the
        /// binding source.
        /// </summary>
        public static readonly BindableProperty CommandParameterProperty =
            BindableProperty.Create(nameof(CommandParameter),
                typeof(Recipe),
                typeof(FavoriteItemTemplate),
                null,
                BindingMode.TwoWay);

        /// <summary>
        /// The default Command is created once, when the type initializes, so every instance shares
        /// it until a binding or setter replaces it.
        /// </summary>
        public static readonly BindableProperty OnFavCommandProperty =
            BindableProperty.Create(nameof(OnFavCommand),
                typeof(Command<Recipe>),
                typeof(FavoriteItemTemplate),
                new Command<Recipe>(recipe => ExecuteFavCommand(recipe)),
                BindingMode.TwoWay);

        public static readonly BindableProperty OnShareFavCommandProperty =
           BindableProperty.Create(nameof(OnShareFavCommand),
               typeof(Command<Recipe>),
               typeof(FavoriteItemTemplate),
               new Command<Recipe>(recipe => ExecuteShareCommand(recipe)),
               BindingMode.TwoWay);

        public FavoriteItemTemplate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Evaluated on each read and raises no change notification of its own.
        /// </summary>
        public bool HasFavoriteIcon => !AppMobileSettings.IsGuestUser;

        public Recipe CommandParameter
        {
            get => (Recipe)GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }

        static void ExecuteFavCommand(Recipe recipe)
        {
        }

        public Command<Recipe> OnFavCommand
        {
            get => (Command<Recipe>)GetValue(OnFavCommandProperty);
            set => SetValue(OnFavCommandProperty, value);
        }

        public Command<Recipe> OnShareFavCommand
        {
            get => (Command<Recipe>)GetValue(OnShareFavCommandProperty);
            set => SetValue(OnShareFavCommandProperty, value);
        }

        static void ExecuteShareCommand(Recipe recipe)
        {
        }
    }
}
