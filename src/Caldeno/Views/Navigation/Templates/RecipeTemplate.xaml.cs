/*
 * Defines a reusable recipe card view whose image, cooking time, name, description, and favorite
 * and share actions are all supplied from outside through bindable properties. Each public
 * property is a thin wrapper that reads or writes its static BindableProperty through GetValue and
 * SetValue. As a result, values set in markup, by bindings or from code all share the same store.
 * Whether the favorite icon shows comes from the guest-user setting, not from a binding.
 */
using Caldeno.ViewModels;
using Xamarin.Forms;
using LanbeLia.Helpers;

namespace Caldeno.Views.Navigation.Templates
{
    public partial class RecipeTemplate : ContentView
    {

        /// <summary>
        /// Registered as a string path rather than an ImageSource, with OneWay binding so changes
        /// flow only from the source into the card. An unbound card reads an empty string, not
        /// null.
        /// </summary>
        public static readonly BindableProperty ImageProperty =
                    BindableProperty.Create(
                        propertyName: "Image",
                        returnType: typeof(string),
                        declaringType: typeof(RecipeTemplate),
                        defaultBindingMode: BindingMode.OneWay,
                        defaultValue: "");


        /// <summary>
        /// Minutes is kept as text. Unlike the other text properties, an unbound card reads "0"
        /// rather than an empty string.
        /// </summary>
        public static readonly BindableProperty MinutesProperty =
                    BindableProperty.Create(
                        propertyName: "Minutes",
                        returnType: typeof(string),
                        declaringType: typeof(RecipeTemplate),
                        defaultBindingMode: BindingMode.OneWay,
                        defaultValue: "0");

        public static readonly BindableProperty NameProperty =
            BindableProperty.Create(
                propertyName: "Name",
                returnType: typeof(string),
                declaringType: typeof(RecipeTemplate),
                 defaultBindingMode: BindingMode.OneWay,
                defaultValue:"");

        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(
                propertyName: "Description",
                returnType: typeof(string),
                declaringType: typeof(RecipeTemplate),
                 defaultBindingMode: BindingMode.OneWay,
                defaultValue:"");

        /// <summary>
        /// Typed as Command, not ICommand, so a bound value must be a Command instance or a
        /// subclass. It stays null until something is bound.
        /// </summary>
        public static readonly BindableProperty OnFavCommandProperty =
            BindableProperty.Create(
                propertyName: "OnFavCommand",
                returnType: typeof(Command),
                declaringType: typeof(RecipeTemplate),
                 defaultBindingMode: BindingMode.OneWay,
                defaultValue:null);

        /// <summary>
        /// Same pattern as OnFavCommandProperty, and also null when unbound.
        /// </summary>
        public static readonly BindableProperty OnShareCommandProperty =
            BindableProperty.Create(
                propertyName: "OnShareCommand",
                returnType: typeof(Command),
                declaringType: typeof(RecipeTemplate),
                 defaultBindingMode: BindingMode.OneWay,
                defaultValue: null);

        /// <summary>
        /// Recomputed on every read as the negation of AppMobileSettings.IsGuestUser, so it is true
        /// only for non-guest users. It is not a bindable property and nothing here raises a change
        /// notification for it, so a binding sees the value at evaluation time only.
        /// </summary>
        public bool HasFavoriteIcon { get { return !AppMobileSettings.IsGuestUser; } }

        public RecipeTemplate()
        {
            // Builds the card's visual content from its markup; it must run before any named child
            // element is touched.
            InitializeComponent();
        }

        /// <summary>
        /// These wrappers only forward to GetValue and SetValue. Bindings and XAML write through
        /// the BindableProperty directly and skip these setters, so logic added here would not run
        /// for bound values.
        /// </summary>
        public string Image
        {
            get
            {
                return (string)GetValue(ImageProperty);
            }
            set
            {
                SetValue(ImageProperty, value);
            }
        }

        public string Minutes
        {
            get
            {
                return (string)GetValue(MinutesProperty);
            }
            set
            {
                SetValue(MinutesProperty, value);
            }
        }

        public string Name
        {
            get
            {
                return (string)GetValue(NameProperty);
            }
            set
            {
                SetValue(NameProperty, value);
            }
        }

        public string Description
        {
            get
            {
                return (string)GetValue(DescriptionProperty);
            }
            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        public Command OnFavCommand
        {
            get
            {
                return (Command)GetValue(OnFavCommandProperty);
            }
            set
            {
                SetValue(OnFavCommandProperty, value);
            }
        }

        public Command OnShareCommand
        {
            get
            {
                return (Command)GetValue(OnShareCommandProperty);
            }
            set
            {
                SetValue(OnShareCommandProperty, value);
            }
        }
    }
}
